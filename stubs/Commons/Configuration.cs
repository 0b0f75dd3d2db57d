// Stand-in for the shared client library's configuration: a plain local file in the data folder,
// one key=value a line, list items comma-separated. It is never downloaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Configuration
{
    public sealed class TaConfigurationFile
    {
        private Dictionary<string, string> _values = new Dictionary<string, string>();

        public static TaConfigurationFile Instance { get; } = new TaConfigurationFile();

        internal static string FilePath => Path.Combine(TouchpointAnalyticsClientConstants.DataPath, "TouchpointAnalytics.config");

        internal void Load(IEnumerable<string> lines)
        {
            var values = new Dictionary<string, string>();
            foreach (var line in lines)
            {
                var separator = line.IndexOf('=');
                if (separator > 0)
                    values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
            _values = values;
        }

        /// <summary>
        /// The list under key, or null when the configuration has no such key.
        /// </summary>
        public List<T> ReadList<T>(string key)
        {
            if (!_values.TryGetValue(key, out var value))
                return null;
            return value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(item => (T)Convert.ChangeType(item.Trim(), typeof(T)))
                .ToList();
        }
    }

    public sealed class TaConfigDownloader
    {
        private readonly List<TaConfigurationFile> _files = new List<TaConfigurationFile>();
        private FileSystemWatcher _watcher;

        public static TaConfigDownloader Instance { get; } = new TaConfigDownloader();

        public void Attach(TaConfigurationFile file)
        {
            _files.Add(file);
        }

        /// <summary>
        /// Reads the local file and hands it to every attached configuration.
        /// </summary>
        public void ProcessLocalConfig()
        {
            var path = TaConfigurationFile.FilePath;
            var lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            _files.ForEach(file => file.Load(lines));
        }

        public void DisableConfigDownloader()
        {
            // The stand-in never downloads, so there is nothing to switch off.
        }

        public void ProcessRegisterEventOnConfigChange()
        {
            Directory.CreateDirectory(TouchpointAnalyticsClientConstants.DataPath);
            _watcher = new FileSystemWatcher(TouchpointAnalyticsClientConstants.DataPath, Path.GetFileName(TaConfigurationFile.FilePath));
            _watcher.Changed += (sender, e) => ProcessLocalConfig();
            _watcher.Created += (sender, e) => ProcessLocalConfig();
            _watcher.Deleted += (sender, e) => ProcessLocalConfig();
            _watcher.EnableRaisingEvents = true;
        }
    }
}

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Security
{
    public static class CryptoUtils
    {
        /// <summary>
        /// The stand-in's configuration is plain text, so there is nothing to set up.
        /// </summary>
        public static void InitEnigmaAlgorithm()
        {
        }
    }
}
