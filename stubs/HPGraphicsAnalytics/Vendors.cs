// Stand-in for the graphics-vendor layer. NVML, ADL and WMI need a GPU and its driver, which
// these machines lack: each vendor hands back one model naming itself.
using System;
using IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicDataModel;

namespace HPGraphicsAnalytics
{
    public static class GraphicsDllHelper
    {
        public const string NvmlPath = "nvml.dll";
    }
}

namespace HPGraphicsAnalytics.Common
{
    public abstract class GraphicsVendor
    {
        private readonly string _manufacturer;

        protected GraphicsVendor(string manufacturer)
        {
            _manufacturer = manufacturer;
        }

        /// <summary>
        /// One new T for this vendor's adapter, naming the vendor.
        /// </summary>
        public GraphicsBaseModel[] CollectGraphicsData<T>()
        {
            var model = (GraphicsBaseModel)(object)Activator.CreateInstance<T>();
            model.Manufacturer = _manufacturer;
            return new[] { model };
        }
    }
}

namespace HPGraphicsAnalytics.Nvidia
{
    public class Nvidia : Common.GraphicsVendor
    {
        public Nvidia() : base("Nvidia") { }
    }
}

namespace HPGraphicsAnalytics.AMD
{
    public class AMD : Common.GraphicsVendor
    {
        public AMD() : base("AMD") { }
    }

    public static class ADL
    {
        public const string dll = "atiadlxx.dll";
    }
}

namespace HPGraphicsAnalytics.Intel
{
    public class Intel : Common.GraphicsVendor
    {
        public Intel() : base("Intel") { }
    }
}
