// Stand-in for the shared client library's constants and test switch.
using System;
using System.IO;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Properties
{
    public static class TouchpointAnalyticsClientConstants
    {
        /// <summary>
        /// Data folder under the system temp folder, so any user can write it: the logs, the
        /// configuration file and the saved manufacturer info.
        /// </summary>
        internal static string DataPath => Path.Combine(Path.GetTempPath(), "TouchpointAnalytics");

        public static string ApplicationLogPath => Path.Combine(DataPath, "Logs");

        public static string ServiceExeName => "TouchpointAnalyticsClientService.exe";
    }
}

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Test
{
    public sealed class TestingProperties
    {
        public static TestingProperties Instance { get; } = new TestingProperties();

        /// <summary>
        /// On only when the environment variable TOUCHPOINT_TEST_MODE is 1 or true.
        /// </summary>
        public bool TestMode
        {
            get
            {
                var value = Environment.GetEnvironmentVariable("TOUCHPOINT_TEST_MODE");
                return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
