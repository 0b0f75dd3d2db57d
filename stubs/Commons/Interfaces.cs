// Stand-in for the shared client library's manufacturer-info interfaces.
using System.Collections.Generic;
using IXVEVO.TouchpointAnalyticsClient.Commons.Model;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces
{
    public interface IGraphicsManufactureFileInfo
    {
        string GetFileVersion(string filePath);
        void SaveCurrentManufactureInfo(List<GraphicManufacturerInfo> manufacturersInfo);
    }

    public interface IGraphicsManufacturerHelper
    {
        List<GraphicManufacturerInfo> GraphicManufacturers { get; }
        void AppendCurrentManufatureInfo(GraphicManufacturerInfo info, ref List<GraphicManufacturerInfo> manufacturersInfo);
        bool CheckWorkingStatusResposibility(string providerName, string manufacturerId);
    }
}
