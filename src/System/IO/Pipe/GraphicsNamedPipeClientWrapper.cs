using IXVEVO.TouchpointAnalyticsClient.Commons.AnalyticsNamedPipesLib;
using System.Collections.Generic;
using System;
using System.Threading;
using TouchpointGpuInfo.Util;

namespace TouchpointGpuInfo.System.IO.Pipe
{
    /// <summary>
    /// Graphics Named Pipe Client Wrapper
    /// </summary>
    internal partial class GraphicsNamedPipeClientWrapper
    {
        /// <summary>
        /// NAMED_PIPE_TIMEOUT
        /// </summary>
        protected static readonly int NAMED_PIPE_TIMEOUT = 5000;

        /// <summary>
        /// _clientConnectionStatusLock
        /// </summary>
        protected static readonly object _clientConnectionStatusLock = null;

        /// <summary>
        /// connect a new client to the pipe. Holds only clients whose pipe started; when it
        /// becomes empty on a disconnect, the program exits.
        /// </summary>
        public static Dictionary<string, NamedPipeClient> ConnectClient { get; private set; }

        /// <summary>
        /// Static constructor
        /// </summary>
        static GraphicsNamedPipeClientWrapper()
        {
            // Static and shared by every pipe client type, keyed per client; access is meant to go
            // through _clientConnectionStatusLock.
            ConnectClient = new Dictionary<string, NamedPipeClient>();
            _clientConnectionStatusLock = new object();
            // Runs on first use of any client type, so creating the thermal client here sets up
            // its pipe before any other code touches the class.
            InitPipeClientManual();
        }

        /// <summary>
        /// Monitor Enter
        /// </summary>
        /// <param name="lockObject"></param>
        protected void MonitorEnter(object lockObject)
        {
            try
            {
                // An exception from Monitor.Enter is logged and swallowed, so the caller continues
                // whether or not the lock was taken.
                Monitor.Enter(lockObject);
            }
            catch(Exception ex)
            {
                Log.Info($"{lockObject}.Error : {ex}");
            }
        }

        /// <summary>
        /// Monitor Exit
        /// </summary>
        /// <param name="lockObject"></param>
        protected void MonitorExit(object lockObject)
        {
            try
            {
                // Monitor.Exit throws SynchronizationLockException when the calling thread does
                // not own the lock; here that is logged and ignored.
                Monitor.Exit(lockObject);
            }
            catch (Exception ex)
            {
                Log.Info($"{lockObject}.Error : {ex}");
            }
        }
    }
}
