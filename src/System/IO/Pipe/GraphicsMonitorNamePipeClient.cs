/*
 * Named pipe client for the "GraphicsMonitor" provider, with a fixed client id. All instances
 * share one static AutoResetEvent through the overridden property. Connect clears the inherited
 * _tryingToConnect flag, calls the base connect and logs the result. An exception there makes it
 * return false.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicDataModel;
using System;
using System.Threading;

namespace TouchpointGpuInfo.System.IO.Pipe
{
    /// <summary>
    /// Graphics Monitor Name Pipe Client
    /// </summary>
    internal sealed class GraphicsMonitorNamePipeClient : GraphicsNamedPipeClient<GraphicsMonitorModel>
    {
        /// <summary>
        /// _autoResetEvent
        /// </summary> 
        private static readonly AutoResetEvent _autoResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// _log
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(GraphicsMonitorNamePipeClient));

        /// <summary>
        ///  clientID
        /// </summary>
        public override string ClientID { get => "10b8fdb8-f6ed-40dd-acb6-2bef02c17daf-GraphicsProvider"; }

        /// <summary>
        /// AutoResetEvent
        /// </summary>
        protected override AutoResetEvent AutoResetEvent { get => _autoResetEvent; }

        /// <summary>
        /// MonitorProviderName
        /// </summary>
        protected override string MonitorProviderName { get => "GraphicsMonitor"; }

        /// <summary>
        /// Connect Named Pipe
        /// </summary>
        /// <returns>
        /// True: if connected
        /// False : otherwise
        /// </returns>
        public override bool Connect()
        {
            bool status = false;
            try
            {
                // The inherited flag is cleared before every attempt, including when the attempt
                // throws.
                _tryingToConnect = false;
                status = base.Connect();
            }
            catch (Exception ex)
            {
                // A failed attempt is logged and status stays false, so callers get false instead
                // of an exception.
                Log.Error($"GraphicsProviderNamePipeClient::{nameof(Connect)}, Unable to connect Name Pipe '{NamedPipeClient}'.Error :: {ex.Message}");
            }
            Log.Info($"GraphicsProviderNamePipeClient::{nameof(Connect)} for namepipe '{ClientID}' status : '{status}'");
            return status;
        }
    }
}
