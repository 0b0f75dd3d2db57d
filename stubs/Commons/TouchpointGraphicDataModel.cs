// Stand-in for the shared client library's graphics data models: each carries only the vendor
// name that the vendor stand-in fills in.
using System.Runtime.Serialization;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicDataModel
{
    [DataContract]
    [KnownType(typeof(GraphicsCardModel))]
    [KnownType(typeof(GraphicsSettingsModel))]
    [KnownType(typeof(GraphicsTemperaturesModel))]
    [KnownType(typeof(GraphicsMonitorModel))]
    public class GraphicsBaseModel
    {
        [DataMember]
        public string Manufacturer { get; set; }
    }

    [DataContract]
    public class GraphicsCardModel : GraphicsBaseModel { }

    [DataContract]
    public class GraphicsSettingsModel : GraphicsBaseModel { }

    [DataContract]
    public class GraphicsTemperaturesModel : GraphicsBaseModel { }

    [DataContract]
    public class GraphicsMonitorModel : GraphicsBaseModel { }

    /// <summary>
    /// Named by the thermal pipe client (nameof) as its provider name.
    /// </summary>
    public class ThermalMonitor { }
}
