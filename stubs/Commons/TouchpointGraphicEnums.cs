// Stand-in for the shared client library's graphics enums.
namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    public static class TouchpointGraphicEnums
    {
        /// <summary>
        /// Undefined comes first: Enum.TryParse leaves 0 when the name is unknown.
        /// </summary>
        public enum MethodNameEnum
        {
            Undefined = 0,
            RequestedGpuHardwareId,
            RequestedGpuHardwareIds,
            GpuProvider,
            CollectMonitorData,
            ConnectPipe,
            LoadHW,
            Ping,
        }

        public enum NamedPipeClientEnum
        {
            GraphicsMonitor,
            ThermalMonitor,
        }
    }
}
