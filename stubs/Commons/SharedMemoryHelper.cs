// Stand-in for the shared client library's shared memory: one named memory-mapped file per type,
// holding NUL-terminated UTF-8 text at the offsets the caller names.
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Text;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.SharedMemory
{
    public class SharedMemoryHelper
    {
        public const string GraphicCardType = "TouchpointGraphicCard";
        public const string GraphicsSettingsType = "TouchpointGraphicsSettings";
        public const string GraphicsTemperatureType = "TouchpointGraphicsTemperature";

        private const long Capacity = 64 * 1024;
        private readonly MemoryMappedFile _memory;

        public SharedMemoryHelper(string type)
        {
            _memory = MemoryMappedFile.CreateOrOpen(type, Capacity);
        }

        /// <summary>
        /// The UTF-8 text at offset, up to the first NUL.
        /// </summary>
        public string CreateOrOpenViewStreamRead(long offset)
        {
            var bytes = new List<byte>();
            using (var view = _memory.CreateViewStream(offset, 0))
            {
                int value;
                while ((value = view.ReadByte()) > 0)
                    bytes.Add((byte)value);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        /// <summary>
        /// Writes text and a NUL at offset.
        /// </summary>
        public void CreateOrOpenViewStreamWrite(string text, long offset)
        {
            var bytes = Encoding.UTF8.GetBytes(text + "\0");
            using (var view = _memory.CreateViewStream(offset, 0))
            {
                view.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
