// Stand-in for the shared client library's manufacturer info, saved as JSON for the core.
using System.Collections.Generic;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Model
{
    public class GraphicManufacturerInfo
    {
        public string ManufacturerName { get; set; }
        public string ManufacturerID { get; set; }
        public string Version { get; set; }
        public string DllPath { get; set; }
        public bool DataUsingWMI { get; set; }
        public IList<WorkingStatusInfo> ManufacturerStatusInfo { get; set; }
    }

    public class WorkingStatusInfo
    {
        public string Name { get; set; }
        public bool Status { get; set; }
    }
}
