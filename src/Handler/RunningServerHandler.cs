/*
 * Stores the graphics helper and device id set passed in and, during construction, works out the
 * named-pipe server names it would watch. The class is marked obsolete. A timer and a five-second
 * interval are held as fields.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;
using HPGraphicsAnalytics.Common;
using HPGraphicsAnalytics.Intel;
using System;
using System.Collections.Generic;
using System.Timers;
using TouchpointGpuInfo.Helper;

namespace TouchpointGpuInfo.Handler
{
    [Obsolete("No use of this, as no need check Server is alive or not.")]
    class RunningServerHandler
    {
        private readonly string[] _runningNamePipeServer = null;
        /// <summary>
        /// Five seconds expressed in milliseconds (5000), the unit a System.Timers.Timer interval
        /// uses.
        /// </summary>
        private readonly double _pingInterval = TimeSpan.FromSeconds(5).TotalMilliseconds;
        private readonly Timer _runningServerPingTimer;
        GraphicsHelper _graphicsMonitorHandler = null;
        private readonly HashSet<string> _deviceIds = null;
        private static ILog Log = LogManager.GetLogger(typeof(RunningServerHandler));

        public RunningServerHandler(GraphicsHelper graphicsMonitorHandler, HashSet<string> deviceIds)
        {
            _runningServerPingTimer = new Timer();
            _graphicsMonitorHandler = graphicsMonitorHandler;
            _deviceIds = deviceIds;
            // Runs last, after the helper and id set are stored.
            _runningNamePipeServer = GetRunningNamePipeServer();
        }

        private string[] GetRunningNamePipeServer()
        {
            const string TOUCHPOINT_TESTER = "TouchpointAnalyticsClientServiceTester";
            List<string> namepipeList = new List<string>();
            //Get Service or Tester Name pipe server
            if (namepipeList != null && namepipeList.Count == 0)
            {
                namepipeList.Add(TOUCHPOINT_TESTER);
                // Every ".exe" in the service executable name is removed, so a name like "Svc.exe"
                // becomes "Svc".
                namepipeList.Add(TouchpointAnalyticsClientConstants.ServiceExeName.Replace(".exe", ""));
                return namepipeList.ToArray();
            }
            else
                return new string[] { };
        }
    }
}
