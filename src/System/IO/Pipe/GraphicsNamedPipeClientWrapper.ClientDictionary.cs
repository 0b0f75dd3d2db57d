/*
 * Holds a process-wide map of pipe clients by key and fills it with the thermal client.
 */
namespace TouchpointGpuInfo.System.IO.Pipe
{
    using global::System.Collections.Concurrent;
    using global::System.Collections.Generic;
    using IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicDataModel;

    internal partial class GraphicsNamedPipeClientWrapper
    {
        /// <summary>
        /// Add called through IDictionary throws ArgumentException on a duplicate key.
        /// </summary>
        protected readonly static IDictionary<string, IGraphicsNamedPipeClient> _clientdictionary = new ConcurrentDictionary<string, IGraphicsNamedPipeClient>();
        private static void InitPipeClientManual()
        {
            // Constructing the client creates its pipe and hooks the handlers but does not connect
            // it. A second call throws on the repeated key.
            _clientdictionary.Add("10b8fdb8-f6ed-40dd-acb6-2bef02c17daf-" + nameof(ThermalMonitor), new ThermalMonitorNamePipeClient());
        }
    }
}
