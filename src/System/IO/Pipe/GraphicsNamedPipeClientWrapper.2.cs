using IXVEVO.TouchpointAnalyticsClient.Commons.AnalyticsNamedPipesLib;
namespace TouchpointGpuInfo.System.IO.Pipe
{
   
   using global::TouchpointGpuInfo.System.IO.Pipe;
   using global::System.Collections.Concurrent;
    using global::System.Collections.Generic;

    internal class GraphicsNamedPipeClientWrapper
    {
        /// <summary>
        /// Holds only clients whose pipe started; when it becomes empty on a disconnect, the
        /// program exits.
        /// </summary>
        protected static volatile IDictionary<string, NamedPipeClient> ConnectClient = new ConcurrentDictionary<string, NamedPipeClient>();
        protected readonly static IDictionary<string, IGraphicsNamedPipeClient> _clientdictionary = new ConcurrentDictionary<string, IGraphicsNamedPipeClient>();
        protected static readonly object _clientConnectionStatusLock;
        protected static readonly int NAMED_PIPE_TIMEOUT;
        static GraphicsNamedPipeClientWrapper()
        {
            NAMED_PIPE_TIMEOUT = 5000;
            _clientConnectionStatusLock = new object();
            // Runs on first use of any client type, so creating the thermal client here sets up
            // its pipe before any other code touches the class.
            InitPipeClientManual();
        }
        private static void InitPipeClientManual()
        {
            // The constructor only wires the handlers; Connect must still be called before the
            // client sends anything.
            _clientdictionary.Add("10b8fdb8-f6ed-40dd-acb6-2bef02c17daf-" + nameof(ThermalMonitor), new ThermalMonitorNamePipeClient());
        }
    }
}
