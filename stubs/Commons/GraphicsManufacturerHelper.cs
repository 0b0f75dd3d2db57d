// Stand-in for the shared client library's manufacturer helper: keeps the manufacturer info for
// the core as a JSON file in the data folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Model;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Helper
{
    public class GraphicsManufacturerHelper : IGraphicsManufactureFileInfo, IGraphicsManufacturerHelper
    {
        private static readonly object _fileLock = new object();
        private static readonly DataContractJsonSerializer _serializer = new DataContractJsonSerializer(typeof(List<GraphicManufacturerInfo>));

        internal static string InfoFilePath => Path.Combine(TouchpointAnalyticsClientConstants.DataPath, "GraphicManufacturerInfo.json");

        /// <summary>
        /// Read afresh from the saved file on every call; empty when nothing is saved.
        /// </summary>
        public List<GraphicManufacturerInfo> GraphicManufacturers
        {
            get
            {
                lock (_fileLock)
                {
                    if (!File.Exists(InfoFilePath))
                        return new List<GraphicManufacturerInfo>();
                    using (var stream = File.OpenRead(InfoFilePath))
                    {
                        var list = (List<GraphicManufacturerInfo>)_serializer.ReadObject(stream);
                        // Read back as an array; a list lets the status list be extended in place.
                        list.ForEach(info => info.ManufacturerStatusInfo = info.ManufacturerStatusInfo?.ToList());
                        return list;
                    }
                }
            }
        }

        public void SaveCurrentManufactureInfo(List<GraphicManufacturerInfo> manufacturersInfo)
        {
            lock (_fileLock)
            {
                Directory.CreateDirectory(TouchpointAnalyticsClientConstants.DataPath);
                using (var stream = File.Create(InfoFilePath))
                {
                    _serializer.WriteObject(stream, manufacturersInfo);
                }
            }
        }

        public void AppendCurrentManufatureInfo(GraphicManufacturerInfo info, ref List<GraphicManufacturerInfo> manufacturersInfo)
        {
            manufacturersInfo.RemoveAll(item => item.ManufacturerID == info.ManufacturerID);
            manufacturersInfo.Add(info);
        }

        /// <summary>
        /// True when nothing is saved for the manufacturer; otherwise the saved status of the
        /// provider's class, and false when it has none.
        /// </summary>
        public bool CheckWorkingStatusResposibility(string providerName, string manufacturerId)
        {
            var info = GraphicManufacturers.FirstOrDefault(item => item.ManufacturerID == manufacturerId);
            if (info == null)
                return true;
            var status = info.ManufacturerStatusInfo?.FirstOrDefault(item => string.Equals(item.Name, providerName, StringComparison.OrdinalIgnoreCase));
            return status != null && status.Status;
        }

        public string GetFileVersion(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("File not found.", filePath);
            return FileVersionInfo.GetVersionInfo(filePath).FileVersion;
        }
    }
}
