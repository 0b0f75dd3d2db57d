/*
 * Starts the built executable under mono as child processes and checks what they write to the
 * console. The checks cover single-instance behaviour, errors for bad arguments, a configured
 * white list saved to JSON, and the in-process Log writing a dated file. ProgramProcess gives each
 * run a TMPDIR folder and the test-mode variable. It collects standard output on a background
 * thread into a locked buffer, and it kills any process still running when disposed. The assembly
 * attribute makes every test in the assembly run one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using TouchpointGpuInfo.Util;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TouchpointGpuInfo.Tests
{
    /// <summary>
    /// The built program run under Mono as users start it, in a temp folder of its own, with its
    /// log on the console (test mode).
    /// </summary>
    internal sealed class ProgramProcess : IDisposable
    {
        private readonly Process _process;
        /// <summary>
        /// Serves as both the collected output and the lock that guards it. The output event
        /// appends from another thread while Output reads.
        /// </summary>
        private readonly StringBuilder _output = new StringBuilder();

        public ProgramProcess(string tempFolder, string arguments)
        {
            // The executable path is quoted so a base directory containing spaces stays a single
            // argument; the test arguments are appended as given.
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TouchpointGpuInfo.exe")}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // Two processes given the same folder see the same data folder and config, which the
            // second-start test depends on.
            start.EnvironmentVariables["TMPDIR"] = tempFolder;
            start.EnvironmentVariables["TOUCHPOINT_TEST_MODE"] = "1";
            _process = new Process { StartInfo = start };
            // At the end of the stream e.Data is null, and AppendLine then adds only a newline.
            _process.OutputDataReceived += (sender, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.Start();
            _process.BeginOutputReadLine();
        }

        public static string NewTempFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public string Output { get { lock (_output) return _output.ToString(); } }

        public bool HasExited => _process.HasExited;

        public bool WaitForExit(int milliseconds)
        {
            // On a time-out the process is left running; Dispose kills it later.
            if (!_process.WaitForExit(milliseconds))
                return false;
            // Without a time-out it also waits for the rest of the output.
            _process.WaitForExit();
            return true;
        }

        public bool WaitForOutput(string text, int milliseconds = 20000)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 100 ms until the text appears or the limit, 20 s by default, runs out.
            while (!Output.Contains(text) && watch.ElapsedMilliseconds < milliseconds)
                Thread.Sleep(100);
            // Checks one last time, so text that arrives right at the deadline still counts.
            return Output.Contains(text);
        }

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill();
            // Waits after Kill so the process is gone before the next test starts.
            _process.WaitForExit();
        }
    }

    public class ProgramTests
    {
        [Fact]
        public void SecondStartExitsAtOnceWhileTheFirstRuns()
        {
            var temp = ProgramProcess.NewTempFolder();
            using (var first = new ProgramProcess(temp, "-m RequestedGpuHardwareId -a 8086"))
            {
                // Passing the collected output as the message puts the log into the failure
                // report.
                Assert.True(first.WaitForOutput("GraphicsCardHandler Listening"), first.Output);
                Assert.Contains("Creating Instance of Intel", first.Output);
                // The same temp folder lets the second process find the first instance.
                using (var second = new ProgramProcess(temp, "-m RequestedGpuHardwareId -a 8086"))
                {
                    Assert.True(second.WaitForExit(10000));
                    Assert.Contains("Touchpoint GPU stopped", second.Output);
                    // The second run must stop before it reaches the delegate-creation step.
                    Assert.DoesNotContain("Creating Delegate", second.Output);
                }
                Assert.False(first.HasExited);
            }
        }

        /// <summary>
        /// An empty argument string leads to a null-value error, and an unknown method name is
        /// reported as 'Undefined'.
        /// </summary>
        [Theory]
        [InlineData("", "Error while Running Touchpoint GPU : Value cannot be null.")]
        [InlineData("-m Nothing", "Error while Running Touchpoint GPU : 'Undefined' not Supported.")]
        public void BadArgumentsEndWithTheErrorInTheLog(string arguments, string error)
        {
            using (var program = new ProgramProcess(ProgramProcess.NewTempFolder(), arguments))
            {
                Assert.True(program.WaitForExit(10000));
                Assert.Contains(error, program.Output);
            }
        }

        [Fact]
        public void ConfiguredWhiteListReplacesTheDefault()
        {
            var temp = ProgramProcess.NewTempFolder();
            var data = Directory.CreateDirectory(Path.Combine(temp, "TouchpointAnalytics")).FullName;
            // A comma-separated list written under this exact key in the data folder's config
            // file.
            File.WriteAllText(Path.Combine(data, "TouchpointAnalytics.config"), "GraphicsInfoProcss.WhiteListedGpuClasses=GraphicsCard,Thermal\n");
            using (var program = new ProgramProcess(temp, "-m RequestedGpuHardwareId -a 8086"))
            {
                // Disposing right after the Listening line kills the process, so the JSON must be
                // written before that line appears.
                Assert.True(program.WaitForOutput("GraphicsCardHandler Listening"), program.Output);
            }
            var saved = File.ReadAllText(Path.Combine(data, "GraphicManufacturerInfo.json"));
            // Each configured name is saved with Status true, in the order given in the config.
            Assert.Contains("\"ManufacturerStatusInfo\":[{\"Name\":\"GraphicsCard\",\"Status\":true},{\"Name\":\"Thermal\",\"Status\":true}]", saved);
        }

        [Fact]
        public void UtilLogWritesTheDaysFile()
        {
            var marker = Guid.NewGuid().ToString();
            // Runs in the test process itself, not in a child process.
            Log.Info(marker);
            var file = Path.Combine(TouchpointAnalyticsClientConstants.ApplicationLogPath, $"hp-touchpoint-analytics-gpuinfo.{DateTime.Now:yyyy-MM-dd}.log");
            // FileShare.ReadWrite allows reading while the logger still has the file open for
            // writing.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains(marker, reader.ReadToEnd());
            }
        }
    }
}
