/*
 * Entry point for a single-instance GPU info process. The static constructor configures log4net
 * from an embedded resource and wraps the GraphicsHelper singleton in a Lazy. Main checks a named
 * mutex and, when the check returns false, starts the power form on a pool thread and parses the
 * -m and -a arguments. It then does the work for the chosen method, starts the graphics provider
 * handler and blocks in a message loop on the main thread. The finally block releases the mutex
 * and logs the stop, whatever the outcome.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons;
using IXVEVO.TouchpointAnalyticsClient.Commons.Helper;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;
using IXVEVO.TouchpointAnalyticsClient.Commons.Test;
using HPGraphicsAnalytics.Common;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using TouchpointAnalyticsClientCommons.Code.TouchpointAnalyticsClient.Commons.Utils;
using TouchpointGpuInfo.Helper;
using TouchpointGpuInfo.Util;
using static IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicEnums;

// ReSharper disable once CheckNamespace
namespace TouchpointGpuInfo
{
    /// <summary>
    /// started with client build version 4.2.x
    /// </summary>
    public class Program : NameMutexHelper
    {
        private static ILog LOG = LogManager.GetLogger(typeof(Program));
        /// <summary>
        /// The Global\ prefix puts the mutex in the machine-wide namespace, so instances in
        /// different sessions see the same name.
        /// </summary>
        private static readonly string INSTANCE_MUTEX_UUID = @"Global\{80ED9C2B-48AF-4093-8186-79124E5AFF1E}_TouchpointGPU";//PTP-6807
        private static readonly Lazy<GraphicsHelper> _graphicsHelper = null;
        private static MethodNameEnum _methodName = MethodNameEnum.Undefined;
        private static string _argument = string.Empty;

        public override string CallerName => "TouchpointGpuInfo";

        public Program() : base(INSTANCE_MUTEX_UUID)
        {
        }

        /// static constructor is called before the first instance is created or any static members are referenced it will be garenteed to be thread-safe.
        /// https://csharpindepth.com/articles/singleton
        static Program()
        {
            // Runs before Main, so logging is set up before the start banner and any later
            // message.
            InitializeLog();
            LOG.Info("*************Touchpoint GPU started*************" + Environment.NewLine);

            // GraphicsHelper.Instance is not touched until the first .Value call, in a switch case
            // or at the provider handler start. Lazy's default mode lets only one thread create
            // the value.
            _graphicsHelper = new Lazy<GraphicsHelper>(() =>
            {
                return GraphicsHelper.Instance;
            });
        }
        /// <summary>
        /// main entry method to program
        /// </summary>
        /// <param name="args">
        /// -m the method name to call
        /// -a the method aguments to call
        /// </param>
        static void Main(string[] args)
        {
            Program p = new Program();
            try
            {
                // When this returns false the process does its work; otherwise control goes
                // straight to the finally block.
                if (!p.GetInstanceMutexOpenExisting())
                {
                    // Started before argument parsing, so the form thread is already running if
                    // parsing throws. Pool threads are background threads and end with the
                    // process.
                    RegisterPowerGPUInfoForm();

                    // Throws ArgumentNullException for an empty argument array. The catch below
                    // logs it, and the process then ends.
                    ArgumentParser.SplitMethodInfo(args);
                    _methodName = ArgumentParser.MethodName;
                    _argument = ArgumentParser.Arguments;
                    switch (_methodName)
                    {
                        case MethodNameEnum.Undefined:
                            throw new NotSupportedException($"'{_methodName}' not Supported.");
                        // Needs a non-empty -a value. For example "-m RequestedGpuHardwareId -a X"
                        // calls CreateGpuHardwareInstance("X").
                        case MethodNameEnum.RequestedGpuHardwareId:
                            if (!string.IsNullOrEmpty(_argument))
                            {
                                LOG.Info("Creating Delegate for '" + _argument + "'");
                                _graphicsHelper.Value.CreateGpuHardwareInstance(_argument);
                            }
                            else
                                throw new ArgumentNullException();
                            break;
                        case MethodNameEnum.GpuProvider:
                            // The graphics monitor client connects before the thermal monitor
                            // client.
                            _graphicsHelper.Value.CreateNamedPipeClientInstance(NamedPipeClientEnum.GraphicsMonitor).Connect();
                            _graphicsHelper.Value.CreateNamedPipeClientInstance(NamedPipeClientEnum.ThermalMonitor).Connect();
                            break;
                        // No work of its own; falls through to starting the provider handler.
                        case MethodNameEnum.RequestedGpuHardwareIds:
                            break;
                    }
                    // The null-conditional skips the call if the singleton is null.
                    _graphicsHelper.Value?.StartGraphicsProviderHandler();
                    // Blocks the main thread in a message loop with no form until that loop is
                    // ended.
                    RunApplication();
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace.
                LOG.Error("Error while Running Touchpoint GPU : " + ex.Message);
            }
            finally
            {
                if (p != null) p.ReleaseInstanceMutex();
                LOG.Info("*************Touchpoint GPU stopped*************");
            }
        }
        /// <summary>
        /// Runs power gpu form in a seperate thread.
        /// </summary>
        private static void RegisterPowerGPUInfoForm()
        {
            try
            {
                LOG.Info("Calling GPUInfoPowerForm ");

                //We need to run the graphics work off the main thread, but doing .ContinueWith(...) increases stack frame.
                //this will cause UI to crash since it wasnt initialized on the main thread to begin with.
                Task.Run(() =>
                {
                    // Gives the form its own message loop on the pool thread.
                    Application.Run(GPUInfoPowerForm.Instance);
                });
            }
            catch (Exception ex)
            {
                // Only catches failures while scheduling the task. Exceptions thrown inside the
                // task are captured by the Task and never reach here.
                LOG.Error($"Error while Register GPUInfoPowerForm .sEx: {ex}");
            }
        }

        private static void RunApplication()
        {
            try
            {
                // An exception escaping the loop is logged below, and Main then goes on to its
                // finally block.
                Application.Run();
            }
            catch (Exception ex)
            {
                LOG.Error(ex.Message ?? "");
            }
        }

        /// <summary>
        /// Ends the process at once with exitCode as the process exit code; it never returns to the
        /// caller.
        /// </summary>
        internal static void Exit(int exitCode = 0)
        {
            //PTP-3117 
            //staying backward compatible
            Environment.Exit(exitCode);
        }


        public static void InitializeLog()
        {
            try
            {
                // Test mode picks the debug log4net configuration, otherwise the release one.
                if (TestingProperties.Instance.TestMode)
                {
                    // Each branch reads an embedded resource and disposes the stream once
                    // configuration has read it.
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"TouchpointGpuInfo.Resources.log4net_debug.xml"))
                    {
                        XmlConfigurator.Configure(stream);
                    }
                }
                else
                {
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"TouchpointGpuInfo.Resources.log4net_release.xml"))
                    {
                        XmlConfigurator.Configure(stream);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
