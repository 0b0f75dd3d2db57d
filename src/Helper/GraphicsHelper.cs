/*
 * Serves GPU data from Nvidia, AMD and Intel through one process-wide instance, which reads its
 * class whitelist from configuration when it is built. CreateGpuHardwareInstance takes vendor ids,
 * creates each vendor object at most once in the shared state, records it in
 * _currentManufacturersInfo and saves that list through the manufacturer helper, all under
 * _delegateLock. CollectMonitorData checks the provider's working status, makes sure the vendor
 * object exists, then asks it for data of the requested model type. StartGraphicsProviderHandler
 * starts three endless loops, for card, settings and temperature. Each loop waits on a named read
 * semaphore, reads a vendor id from shared memory, writes the JSON reply back and releases a named
 * write semaphore.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXVEVO.TouchpointAnalyticsClient.Commons.Helper;
using Intel = HPGraphicsAnalytics.Intel;
using Nvidia = HPGraphicsAnalytics.Nvidia;
using AMD = HPGraphicsAnalytics.AMD;
using HPGraphicsAnalytics;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.SharedMemory;
using IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicDataModel;
using TouchpointGpuInfo.Model;
using static IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicEnums;
using IXVEVO.TouchpointAnalyticsClient.Commons.Model;
using IXVEVO.TouchpointAnalyticsClient.Commons.Security;
using IXVEVO.TouchpointAnalyticsClient.Commons.Configuration;
using TouchpointGpuInfo.System.IO.Pipe;
using TouchpointGpuInfo.Util;

namespace TouchpointGpuInfo.Helper
{
    /// <summary>
    /// provides information on Graphics
    /// </summary>
    internal sealed class GraphicsHelper
    {
        /// <summary>
        /// __Log__
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(GraphicsHelper));

        /// <summary>
        /// __State__
        /// </summary>
        private readonly State state;

        /// <summary>
        /// Mutex locker
        /// </summary>
        private static readonly object _delegateLock = new object();

        /// <summary>
        /// _graphicsFileInfoHelper
        /// </summary>
        private readonly IGraphicsManufactureFileInfo _graphicsFileInfoHelper;

        /// <summary>
        /// Graphics manufacturer helper
        /// </summary>
        private readonly IGraphicsManufacturerHelper _graphicsManufacturerHelper;

        /// <summary>
        /// __ManufacturersInfoList__
        /// </summary>
        private List<GraphicManufacturerInfo> manufacturersList;

        /// <summary>
        /// current manufacturer's info list
        /// </summary>
        private List<GraphicManufacturerInfo> _currentManufacturersInfo;

        /// <summary>
        /// _whiteListedClasses
        /// </summary>
        private readonly List<string> _whiteListedClasses;

        /// <summary>
        /// default whiteListed Classes
        /// </summary>
        /// <returns></returns>
        private static List<string> DefaultWhiteListedClasses()
        {
            // Used only when the configuration has no whitelist entry. UpdateWorkingStatus adds
            // each of these five names, enabled, to a manufacturer's status list when the name is
            // missing.
            return new[] { "GraphicsCard", "GraphicsMonitor", "GraphicsSettings", "ThermalMonitor", "Thermal" }.ToList();
        }

        /// <summary>
        /// Lazy defers construction, and with it the configuration load, until Instance is first
        /// read. Its default thread-safe mode builds the object once even if several threads ask at
        /// the same time.
        /// </summary>
        private static readonly Lazy<GraphicsHelper> _instance = new Lazy<GraphicsHelper>(() => new GraphicsHelper());

        /// <summary>
        /// Instance
        /// </summary>
        public static GraphicsHelper Instance
        {
            // The getter takes the same _delegateLock that CreateGpuHardwareInstance holds, so
            // reading Instance waits while another thread is creating vendor objects. The owning
            // thread can still re-enter, because Monitor locks are reentrant.
            get { lock (_delegateLock) { return _instance.Value; } }
        }

        /// <summary>
        /// __Constructor__
        /// </summary>
        private GraphicsHelper()
        {
            // These two calls run before the ReadList below, so the configuration file is already
            // attached and the local config processed when the whitelist is read.
            CryptoUtils.InitEnigmaAlgorithm();
            InitLoadTaConfig();

            // Only a null result falls back to the defaults. An empty list from configuration is
            // kept, and then UpdateWorkingStatus adds no names.
            _whiteListedClasses = TaConfigurationFile.Instance.ReadList<string>("GraphicsInfoProcss.WhiteListedGpuClasses") ?? DefaultWhiteListedClasses();
            state = new State();
            // One object backs both interfaces, so the manufacturer list read here and the info
            // saved later through _graphicsFileInfoHelper go through the same helper instance.
            var graphicsManufacturerHelper = new GraphicsManufacturerHelper();
            _graphicsFileInfoHelper = graphicsManufacturerHelper;
            _graphicsManufacturerHelper = graphicsManufacturerHelper;
            // This is only an initial snapshot. CreateGpuHardwareInstance reads the list again on
            // every call.
            manufacturersList = _graphicsManufacturerHelper?.GraphicManufacturers;
            // Starts empty and grows as vendor objects are created. It is never cleared, so
            // entries from earlier calls remain.
            _currentManufacturersInfo = new List<GraphicManufacturerInfo>();
        }

        /// <summary>
        /// Update working status for gpu manufacturer
        /// </summary>
        /// <param name="manufacturerInfo">manufacturer info</param>
        /// <returns></returns>
        private IList<WorkingStatusInfo> UpdateWorkingStatus(GraphicManufacturerInfo manufacturerInfo)
        {
            // When the manufacturer already has a status list, that same list object is extended
            // in place, not a copy. A null manufacturer or list gets a new list.
            IList<WorkingStatusInfo> workingStatusInfos = manufacturerInfo?.ManufacturerStatusInfo;
            if (workingStatusInfos == null)
            {
                workingStatusInfos = new List<WorkingStatusInfo>();
            }

            foreach (var item in _whiteListedClasses)
            {
                // The comparison ignores case through ToLower. For example, a stored
                // "graphicscard" matches the whitelisted "GraphicsCard", so no second entry is
                // added.
                var value = workingStatusInfos.Where(info => info.Name.ToLower() == item.ToLower())?.FirstOrDefault();
                if (value == null)
                {
                    // Names that are missing are added as enabled. Entries that already exist keep
                    // their stored Status, even when it is false.
                    value = new WorkingStatusInfo() { Name = item, Status = true };
                    workingStatusInfos.Add(value);
                }
            }

            return workingStatusInfos;
        }

        /// <summary>
        /// Create Gpu Hardware instance
        /// </summary>
        /// <param name="args">comma separated manufacturer ids, e.g. '8086,1002,10DE'</param>
        public bool CreateGpuHardwareInstance(string args)
        {
            // The result is true whenever any manufacturer info has been recorded, including
            // entries from earlier calls. A repeat call for a vendor that already exists still
            // returns true.
            bool status = false;
            try
            {
                // Serialises vendor creation among the three handler tasks, which all reach this
                // method through CollectMonitorData. The finally block releases the lock even when
                // an exception is rethrown.
                Monitor.Enter(_delegateLock);
                // Read again on every call. A null list becomes empty, so the lookup below gives a
                // null info and UpdateWorkingStatus builds default statuses.
                manufacturersList = _graphicsManufacturerHelper?.GraphicManufacturers ?? new List<GraphicManufacturerInfo>();
                if (!string.IsNullOrEmpty(args))
                {
                    // Duplicates collapse and empty entries are dropped, so "8086,10DE,,8086"
                    // becomes {"8086","10DE"}. Whitespace is not trimmed, so " 10DE" reaches the
                    // default case below.
                    var hardwareIds = ConvertStringToList(args);
                    // ConvertStringToList never returns null. The count check covers input made
                    // only of commas, such as ",,", which gives an empty set and goes to the
                    // warning branch.
                    if (hardwareIds != null && hardwareIds.Count > 0)
                    {
                        GraphicManufacturerInfo support = null;
                        GraphicManufacturerInfo info = null;

                        foreach (var hardwareId in hardwareIds)
                        {
                            try
                            {
                                // Null when the helper's list has no entry for this id. In that
                                // case the status list is built only from the whitelist.
                                info = manufacturersList?.Where(item => item.ManufacturerID == hardwareId)?.FirstOrDefault();

                                // Ids must match exactly and are case-sensitive, so "10de" is
                                // rejected as invalid.
                                switch (hardwareId)
                                {
                                    case "10DE":
                                        // A vendor object is created once per process. Later
                                        // requests only log, and do not add a second info entry.
                                        if (state.nvidia == null)
                                        {
                                            state.nvidia = new Nvidia.Nvidia();

                                            Log.Info($"Creating Instance of Nvidia");
                                            support = new GraphicManufacturerInfo()
                                            {
                                                ManufacturerName = "Nvidia",
                                                ManufacturerID = "10DE",
                                                Version = this.GetFileVersion(GraphicsDllHelper.NvmlPath),
                                                DllPath = GraphicsDllHelper.NvmlPath,
                                                ManufacturerStatusInfo = UpdateWorkingStatus(info)
                                            };
                                            // The list is passed by ref, so the helper may add to
                                            // it or replace the list this field refers to.
                                            _graphicsManufacturerHelper.AppendCurrentManufatureInfo(support, ref _currentManufacturersInfo);
                                        }
                                        else
                                        {
                                            Log.Info($"Instance of Nvidia is already present");
                                        }
                                        break;
                                    case "1002":
                                        if (state.amd == null)
                                        {
                                            state.amd = new AMD.AMD();

                                            Log.Info($"Creating Instance of AMD");
                                            support = new GraphicManufacturerInfo()
                                            {
                                                ManufacturerName = "AMD",
                                                ManufacturerID = "1002",
                                                Version = this.GetFileVersion(AMD.ADL.dll),
                                                DllPath = AMD.ADL.dll,
                                                ManufacturerStatusInfo = UpdateWorkingStatus(info)
                                            };

                                            _graphicsManufacturerHelper.AppendCurrentManufatureInfo(support, ref _currentManufacturersInfo);
                                        }
                                        else
                                        {
                                            Log.Info($"Instance of AMD is already present");
                                        }
                                        break;

                                    // The Intel entry has no Version or DllPath, and it sets
                                    // DataUsingWMI instead.
                                    case "8086":
                                        if (state.intel == null)
                                        {
                                            state.intel = new Intel.Intel();
                                            Log.Info($"Creating Instance of Intel");
                                            support = new GraphicManufacturerInfo()
                                            {
                                                ManufacturerName = "Intel",
                                                ManufacturerID = "8086",
                                                DataUsingWMI = true,
                                                ManufacturerStatusInfo = UpdateWorkingStatus(info)
                                            };

                                            _graphicsManufacturerHelper.AppendCurrentManufatureInfo(support, ref _currentManufacturersInfo);
                                        }
                                        else
                                        {
                                            Log.Info($"Instance of Intel is already present");
                                        }
                                        break;
                                    default:
                                        // The inner catch turns this into a warning. An unknown id
                                        // is skipped, and the loop goes on with the remaining ids.
                                        throw new ArgumentException($"'{hardwareId}' not a valid hardwareId.");
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Warn(ex.Message);
                            }
                        }

                        // Add present instance of each GPU to Core
                        Log.Info($"Info stored : {JsonConverter.SerializeObject(_currentManufacturersInfo)}");
                        // Saved after every non-empty request, even when no new vendor object was
                        // created in this call.
                        _graphicsFileInfoHelper.SaveCurrentManufactureInfo(_currentManufacturersInfo);

                        if (_currentManufacturersInfo != null && _currentManufacturersInfo.Count > 0)
                        {
                            status = true;
                        }
                    }
                    else
                    {
                        Log.Warn($"No graphics id requested : input '{args}'");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                // The exception is rethrown to the caller after the finally block has released the
                // lock.
                throw;
            }
            finally
            {
                Monitor.Exit(_delegateLock);
            }
            return status;
        }

        /// <summary>
        /// Create named pipe client instance
        /// </summary>
        /// <param name="npClientType">NamedPipe Client Type</param>
        public IGraphicsNamedPipeClient CreateNamedPipeClientInstance(NamedPipeClientEnum npClientType)
        {
            // Each call returns a new client. Enum values other than these two throw
            // NotSupportedException to the caller, which is not caught here.
            switch (npClientType)
            {
                case NamedPipeClientEnum.GraphicsMonitor:
                    return new GraphicsMonitorNamePipeClient();
                case NamedPipeClientEnum.ThermalMonitor:
                    return new ThermalMonitorNamePipeClient();
                default:
                    throw new NotSupportedException($"'{npClientType}' not Supported.");
            }
        }

        /// <summary>
        /// Collect Monitor Data
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="manufactureId">1002 - AMD, 10DE - Nvidia, 8086 - Intel</param>
        /// <param name="providerName">Monitor ( Display or Power) Provider Name</param>
        /// <returns></returns>
        public GraphicsBaseModel[] CollectMonitorData<T>(string manufactureId, string providerName)
        {
            // T selects which model each vendor object produces, for example GraphicsCardModel for
            // the card handler.
            Log.Info($"Collect Monitor Data for [{typeof(T).Name}]");
            GraphicsBaseModel[] graphicsModels = null;

            try
            {
                GraphicManufacturerInfo currentItem = null;
                GraphicManufacturerInfo prevItem = null;

                // When the helper reports this provider and vendor as not responsible, no vendor
                // object is created and an empty array is returned.
                if (_graphicsManufacturerHelper.CheckWorkingStatusResposibility(providerName, manufactureId))
                {
                    // Ensures the vendor object exists, passing the id as a one-element list. The
                    // returned status is only logged. The switch below checks the state fields
                    // directly. Exceptions rethrown from creation are caught below.
                    var status = CreateGpuHardwareInstance(manufactureId);
                    Log.Info($"Delegate status of '{manufactureId}' is '{status}'");

                    // If creating the vendor object failed, its state field stays null, no data is
                    // collected and graphicsModels stays null.
                    switch (manufactureId)
                    {
                        #region AMD First
                        case "1002":
                            if (state.amd != null)
                            {
                                Log.Info($"Collecting AMD performance data.");
                                graphicsModels = state.amd.CollectGraphicsData<T>();
                                Log.Info($"Finished collecting AMD performance data.");
                            }
                            break;
                        #endregion

                        #region Nvidia Second
                        case "10DE":
                            if (state.nvidia != null)
                            {
                                Log.Info($"Collecting Nvidia performance data.");
                                graphicsModels = state.nvidia.CollectGraphicsData<T>();
                                Log.Info($"Finished collecting Nvidia performance data.");
                            }
                            break;
                        #endregion

                        #region Intel Third
                        case "8086":
                            if (state.intel != null)
                            {
                                Log.Info($"Collecting Intel performance data.");
                                graphicsModels = state.intel.CollectGraphicsData<T>();
                                Log.Info($"Finished collecting Intel performance data.");
                            }
                            break;
                        #endregion
                        default:
                            // An unknown id such as "ABCD" is already rejected quietly inside
                            // CreateGpuHardwareInstance. It then arrives here, is logged by the
                            // catch below, and the method returns an empty array.
                            throw new Exception("'" + manufactureId + "' is not a vaild Manufacture");
                    }
                }
                else
                {
                    if (prevItem != null)
                    {
                        Log.Info($"Prev : {JsonConverter.SerializeObject(prevItem)}");
                    }
                    else
                    {
                        Log.Info($"Prev : Null");
                    }

                    if (currentItem != null)
                    {
                        Log.Info($"Curr : {JsonConverter.SerializeObject(currentItem)}");
                    }
                    else
                    {
                        Log.Info($"Curr : Null");
                    }
                    Log.Info($"Data is not collected for '" + manufactureId + "' due to unstable data source.");
                }
            }
            catch (Exception ex)
            {
                // All errors are logged and swallowed, so the shared-memory handlers always get an
                // array to serialise.
                Log.Error("Error occurred while collecting data for GraphicsMonitor: " + ex.Message);
            }
            // Never returns null. A missing or failed collection becomes an empty array.
            return graphicsModels ?? new GraphicsBaseModel[0];
        }

        /// <summary>
        /// Start Graphics Provider Handler
        /// </summary>
        public void StartGraphicsProviderHandler()
        {
            #region SharedMemoryThread

            // Each task runs an endless handler loop. Every call to this method starts three more
            // loops, and nothing here stops them.
            var graphicsCardHandler = new global::System.Threading.Tasks.Task(() =>
            {
                CardProviderHandler();
            });

            var graphicsSettingsHandler = new global::System.Threading.Tasks.Task(() =>
            {
                SettingsProviderHandler();
            });

            var graphicsTemperatureHandler = new global::System.Threading.Tasks.Task(() =>
            {
                GpuTemperatureHandler();
            });

            // The tasks are started without being awaited, so the method returns at once and
            // exceptions inside a loop are not observed here.
            graphicsCardHandler.Start();
            graphicsSettingsHandler.Start();
            graphicsTemperatureHandler.Start();
            #endregion
        }

        /// <summary>
        /// CardProviderHandler
        /// </summary>
        private void CardProviderHandler()
        {
            Log.Info("GraphicsCardHandler Listening");
            // The card handler's own shared-memory region. The settings and temperature handlers
            // each use a separate type.
            SharedMemoryHelper gpuCardMemoryProvider = new SharedMemoryHelper(SharedMemoryHelper.GraphicCardType);

            Semaphore graphicsCardRead;
            // Opens the named semaphore if the other side already created it. Otherwise it creates
            // one with count 0 and maximum 1, so the wait below blocks until the other side
            // signals.
            if (!Semaphore.TryOpenExisting("GPUCardProviderRead", out graphicsCardRead))
            {
                graphicsCardRead = new Semaphore(0, 1, "GPUCardProviderRead");
            }

            Semaphore graphicsCardWrite;
            if (!Semaphore.TryOpenExisting("GPUCardProviderWrite", out graphicsCardWrite))
            {
                graphicsCardWrite = new Semaphore(0, 1, "GPUCardProviderWrite");
            }

            while (true)
            {
                // Blocks until the other side has written a vendor id at offset 0 and released the
                // read semaphore.
                graphicsCardRead.WaitOne();
                // Unlike the settings and temperature handlers, this request is used without Trim.
                string readData = gpuCardMemoryProvider.CreateOrOpenViewStreamRead(0);
                if (!string.IsNullOrEmpty(readData))
                {
                    Log.Info($"Share memory request for {readData} card");
                    // The request text is the vendor id. For example, "10DE" calls
                    // CollectMonitorData<GraphicsCardModel>("10DE", "GraphicsCard").
                    string jsondata = JsonConverter.SerializeObject(CollectMonitorData<GraphicsCardModel>(readData, "GraphicsCard"));
                    // Guards against a null serialiser result, so a string is always written.
                    if (string.IsNullOrEmpty(jsondata))
                        jsondata = string.Empty;
                    Log.Debug("Sending : " + jsondata);

                    // The reply is written at offset 128, after the request; the temperature
                    // handler uses 256.
                    gpuCardMemoryProvider.CreateOrOpenViewStreamWrite(jsondata, 128);
                }

                try
                {
                    // Released even for an empty request, so the core is never left waiting.
                    graphicsCardWrite.Release();
                }
                catch (SemaphoreFullException ex)
                {
                    // With a maximum count of 1, a Release while the previous reply is still
                    // unconsumed throws SemaphoreFullException. It is logged and the loop carries
                    // on.
                    Log.Info($"Core reset provider : {ex}");
                }
                catch (Exception ex)
                {
                    Log.Info($"Exception Collecting data : {ex}");
                }
            }
        }

        /// <summary>
        /// SettingsProviderHandler
        /// </summary>
        private void SettingsProviderHandler()
        {
            Log.Info("GraphicsSettingsHandler Listening");
            SharedMemoryHelper gpuSettingsMemoryProvider = new SharedMemoryHelper(SharedMemoryHelper.GraphicsSettingsType);

            // Constructing a named semaphore opens the existing one when the name is already in
            // use, in which case the initial count given here is ignored.
            Semaphore graphicsSettingsRead = new Semaphore(0, 1, "GPUSettingsProviderRead");
            Semaphore graphicsSettingsWrite = new Semaphore(0, 1, "GPUSettingsProviderWrite");

            while (true)
            {
                graphicsSettingsRead.WaitOne();
                // Trim removes padding around the id. A request that is empty after trimming
                // writes nothing, but the write semaphore is still released below.
                string readData = gpuSettingsMemoryProvider.CreateOrOpenViewStreamRead(0).Trim();
                if (!string.IsNullOrEmpty(readData))
                {
                    Log.Info($"Share memory request : {readData} settings");

                    // Same flow as the card handler, with GraphicsSettingsModel and the
                    // "GraphicsSettings" provider.
                    string jsondata = JsonConverter.SerializeObject(CollectMonitorData<GraphicsSettingsModel>(readData, "GraphicsSettings"));
                    if (string.IsNullOrEmpty(jsondata))
                        jsondata = string.Empty;
                    Log.Debug("Sending : " + jsondata);

                    gpuSettingsMemoryProvider.CreateOrOpenViewStreamWrite(jsondata, 128);
                }
                else
                {
                    Log.Info($"Empty request. No action taken");
                }

                try
                {
                    graphicsSettingsWrite.Release();
                }
                catch (SemaphoreFullException ex)
                {
                    // Fires when the write semaphore is already at its maximum of 1, as in the
                    // card handler.
                    Log.Info($"Core reset provider : {ex}");
                }
                catch (Exception ex)
                {
                    Log.Info($"Exception Collecting data : {ex}");
                }
            }
        }

        /// <summary>
        /// GpuTemperatureHandler
        /// </summary>
        private void GpuTemperatureHandler()
        {
            Log.Info("GraphicsTemperatureHandler Listening");
            // A separate shared-memory region for temperature requests.
            SharedMemoryHelper gpuTemperatureMemoryProvider = new SharedMemoryHelper(SharedMemoryHelper.GraphicsTemperatureType);

            Semaphore graphicsTemperatureRead;
            // Opens an existing named semaphore or creates one with count 0 and maximum 1, as in
            // the card handler.
            if (!Semaphore.TryOpenExisting("GPUTemperatureRead", out graphicsTemperatureRead))
            {
                graphicsTemperatureRead = new Semaphore(0, 1, "GPUTemperatureRead");
            }

            Semaphore graphicsTemperatureWrite;
            if (!Semaphore.TryOpenExisting("GPUTemperatureWrite", out graphicsTemperatureWrite))
            {
                graphicsTemperatureWrite = new Semaphore(0, 1, "GPUTemperatureWrite");
            }

            while (true)
            {
                graphicsTemperatureRead.WaitOne();
                string readData = gpuTemperatureMemoryProvider.CreateOrOpenViewStreamRead(0).Trim();
                if (!string.IsNullOrEmpty(readData))
                {
                    Log.Info($"Share memory request : {readData} Temperature");

                    // The provider name is "Thermal", one of the default whitelisted classes. The
                    // model type is GraphicsTemperaturesModel.
                    string jsondata = JsonConverter.SerializeObject(CollectMonitorData<GraphicsTemperaturesModel>(readData, "Thermal"));
                    if (string.IsNullOrEmpty(jsondata))
                        jsondata = string.Empty;
                    Log.Debug("Sending : " + jsondata);

                    gpuTemperatureMemoryProvider.CreateOrOpenViewStreamWrite(jsondata, 256);
                }
                else
                {
                    // An empty request still leads to the Release below, so the waiting side is
                    // signalled.
                    Log.Info($"Empty request. No action taken");
                }

                try
                {
                    graphicsTemperatureWrite.Release();
                }
                catch (SemaphoreFullException ex)
                {
                    Log.Info($"Core reset provider : {ex}");
                }
                catch (Exception ex)
                {
                    Log.Info($"Exception Collecting data : {ex}");
                }
            }
        }

        /// <summary>
        /// Get File Version
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string GetFileVersion(string filePath)
        {
            try
            {
                // Any exception is logged and an empty string is returned, so a missing DLL only
                // blanks the Version and does not stop vendor creation.
                return _graphicsFileInfoHelper.GetFileVersion(filePath);
            }
            catch (Exception ex)
            {
                Log.Info($"Error while fetching Version of '{filePath}'.Exception :: {ex.Message}");
            }
            return string.Empty;
        }

        /// <summary>
        /// Convert String To List
        /// </summary>
        /// <param name="input"> '8086,10DE,11111' </param>
        /// <returns>{8086,10DE,11111} </returns>
        internal HashSet<string> ConvertStringToList(string input)
        {
            // Always returns a set, never null. Null input, empty input or an exception all give
            // an empty set.
            HashSet<string> hashSet = null;
            try
            {
                if (!string.IsNullOrEmpty(input))
                {
                    Log.Info("GPU Hardware Id's : " + input);
                    // Splits on commas only, so "8086,,10DE" gives two entries and no whitespace
                    // is removed.
                    var split = input.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (split != null && split.Length > 0)
                    {
                        // The HashSet uses the default case-sensitive string comparer, so "10de"
                        // and "10DE" stay as separate entries.
                        hashSet = new HashSet<string>(split);
                    }
                }
                else
                {
                    Log.Warn("No GPU Hardware Id's");
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error while getting GPU Hardware Id's.Error : " + ex.Message);
            }

            return hashSet ?? new HashSet<string>();
        }

        /// <summary>
        /// InitLoadTaConfig
        /// </summary>
        void InitLoadTaConfig()
        {
            // The configuration file is attached before the local config is processed. The
            // downloader is disabled, and a change event is registered last.
            TaConfigDownloader taDownloader = TaConfigDownloader.Instance;
            taDownloader.Attach(TaConfigurationFile.Instance);
            taDownloader.ProcessLocalConfig();
            taDownloader.DisableConfigDownloader();
            taDownloader.ProcessRegisterEventOnConfigChange();
        }
    }
}
