/*
 * Answers requests from a graphics provider process over a named pipe. The generic client creates
 * its pipe on construction and registers it in the shared ConnectClient map once Start succeeds.
 * It then handles each incoming message by method name: collect monitor data, reconnect, load
 * hardware or reply to a ping. Replies go through SendMessage, which blocks on the subclass's
 * AutoResetEvent until the next incoming message or a disconnect sets it, or the timeout passes.
 * On disconnect the client leaves the map under the shared lock, and Program.Exit(0) is called
 * once no client remains. The thermal subclass fixes the client ID, data model and event, and
 * forces a fresh connection attempt.
 */
namespace TouchpointGpuInfo.System.IO.Pipe
{
    using IXVEVO.TouchpointAnalyticsClient.Commons.AnalyticsCommunication.Base;
    using IXVEVO.TouchpointAnalyticsClient.Commons.AnalyticsNamedPipesLib;
    using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Threading;
    using TouchpointGpuInfo.Util;
    using static IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicEnums;
    using TouchpointGpuInfo.Helper;
    using IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicDataModel;

    public enum GPUMessageEnum
    {
        ACK = 0,
        Error,
        Suspend,
        Resume,
    };

    //Application-specific inter-process communication manager.
    internal abstract class GraphicsNamedPipeClient<T> : GraphicsNamedPipeClientWrapper, IGraphicsNamedPipeClient where T : GraphicsBaseModel
    {
        protected NamedPipeClient NamedPipeClient;
        /// <summary>
        /// Each subclass supplies its own event. SendMessage waits on it, and OnMessageReceived and
        /// OnDisconnected set it.
        /// </summary>
        protected abstract AutoResetEvent AutoResetEvent { get; }
        private static readonly ILog Log = LogManager.GetLogger(typeof(GraphicsNamedPipeClient<T>).Name);
        /// <summary>
        /// Static in a generic class, so it is shared by all clients with the same T. Connect sets
        /// it, and only OnDisconnected and the thermal Connect override clear it.
        /// </summary>
        protected static bool _tryingToConnect = false;
        protected virtual GraphicsHelper Helper =>  GraphicsHelper.Instance;
        protected  abstract string MonitorProviderName { get;  }
        public bool NamePipeConnected { get; private set; } = false;
        public abstract string ClientID { get; }

        protected GraphicsNamedPipeClient()
        {
            // InitNamePipe reads the abstract ClientID, so the derived override runs before the
            // derived constructor body. Overrides must therefore not rely on derived instance
            // fields.
            InitNamePipe();
        }


        private void InitNamePipe()
        {
            NamedPipeClient = new NamedPipeClient(ClientID, true);
            NamedPipeClient.MessageReceived += OnMessageReceived;
            NamedPipeClient.DisconnectedEvent += OnDisconnected;
            
        }
       
        /// <summary>
        /// Connect to pipe to provider
        /// </summary>
        /// <returns>if connection to gpu provider succeeded, return true</returns>
        public virtual bool Connect()
        {
            Log.Info("Start connecting via Name-Pipe");
            // While the flag is set, this returns the last NamePipeConnected value without
            // starting the pipe again.
            if (!_tryingToConnect)
            {
                _tryingToConnect = true;
                try
                {
                    // OnDisconnected takes the same lock around ConnectClient, so registration and
                    // removal cannot interleave.
                    Monitor.Enter(_clientConnectionStatusLock);
                    NamePipeConnected=NamedPipeClient.Start();

                    if (NamePipeConnected)
                    {
                        // A reconnect replaces the earlier entry for this ClientID instead of
                        // adding a second one, which Add would reject.
                        if (ConnectClient.ContainsKey(ClientID))
                        {
                            ConnectClient[ClientID] = NamedPipeClient;
                        }
                        else
                        {
                            ConnectClient.Add(ClientID, NamedPipeClient);
                        }
                    }

                    Log.Info(String.Format("'{0}' Connection status : '{1}'", ClientID, NamedPipeClient.IsConnected));
                    Log.Info("GPU Name-Pipe started.");
                }
                catch (Exception ex)
                {
                    // Detaching the handlers stops this instance from reacting to pipe events
                    // after a failed start. The original exception survives only as text in the
                    // new message.
                    NamedPipeClient.MessageReceived -= OnMessageReceived;
                    NamedPipeClient.DisconnectedEvent -= OnDisconnected;
                    var message = $"Exception during connecting process.Error : {ex}";
                    Log.Error(message);
                    throw new Exception(message);
                }
                finally
                {
                    Monitor.Exit(_clientConnectionStatusLock);

                }
            }
            else
            {
                Log.Info("Connection process is already on going");
            }
            return NamePipeConnected;
        }

   
        /// <summary>
        /// Sends a message to the server over a named pipe
        /// </summary>
        /// <param name="pMessage">message to send</param>
        public virtual bool SendMessage(string pMessage)
        {
            bool status = false;
            if (NamedPipeClient.IsConnected)
            {
                NamedPipeClient.SendMessage(pMessage);
                // The wait ends on a set or on timeout, and its result is not checked. A true
                // return means only that the pipe was connected when the message was written.
                AutoResetEvent.WaitOne(NAMED_PIPE_TIMEOUT);
                status = true;
            }
            return status;
        }
        /// <summary>
        /// Invoke once Provider end sends the message to client.
        /// </summary>
        public virtual string OnMessageReceived(AbstractConnectionService sender, string pMessage)
        {
            // Setting the event first releases a SendMessage that is waiting for this reply,
            // before the message itself is handled.
            AutoResetEvent.Set();
            try
            {
                Log.Info("Message received from '" + sender?.ToString() + "' :: " + pMessage);
                var returnMessage = string.Empty;

                // SplitMethodInfo stores its results in ArgumentParser's static members, which the
                // cases below read.
                ArgumentParser.SplitMethodInfo(pMessage);
                MethodNameEnum methodName = ArgumentParser.MethodName;
                switch (methodName)
                {
                    case MethodNameEnum.CollectMonitorData:
                        {
                            // A null result becomes an empty array, so the provider still receives
                            // a JSON array, e.g. [].
                            GraphicsBaseModel[] ret = Helper.CollectMonitorData<T>(ArgumentParser.Arguments, MonitorProviderName) ?? new GraphicsBaseModel[] { };
                            var sendStatus = SendMessage(JsonConverter.SerializeObject(ret));
                            if (sendStatus)
                            {
                                Log.Info($"SendMessage status : '{sendStatus}' for requested message : '{pMessage}'");
                            }
                            else
                            {
                                Log.Warn($"SendMessage status : '{sendStatus}' for requested message : '{pMessage}'");
                            }
                        }
                        break;
                    case MethodNameEnum.ConnectPipe:
                        bool status = Connect();
                        // Interpolating a bool replies True or False, capitalized like LoadHW's
                        // reply, while Ping answers lowercase true.
                        SendMessage($"{status}");
                        break;
                    case MethodNameEnum.LoadHW:
                        Log.Info("Creating Delegate for '" + ArgumentParser.Arguments + "'");
                        bool createStatus = Helper.CreateGpuHardwareInstance(ArgumentParser.Arguments);
                        SendMessage(Convert.ToString(createStatus));
                        Log.Info("Delegate Created successfully");
                        break;
                    case MethodNameEnum.Ping:
                        Log.Info("Received Ping from provider :: '" + ArgumentParser.ProviderName + "'");
                        SendMessage("true");
                        break;
                    // Unrecognized method names get no reply.
                    default:
                        break;

                }
            }
            catch (ObjectDisposedException exe)
            {
                Log.Warn("Object is Disposed for '" + sender.ToString() + "'.Error :: " + exe.Message);
            }
            catch (Exception ex)
            {
                Log.Error("Error for '" + sender.ToString() + "'.Exception :: " + ex.Message);
            }
            // The incoming message is returned unchanged as the handler's result.
            return pMessage;
        }


        /// <summary>
        /// Invoked when the NamedPipeClient notifies you that server disconnects.
        /// </summary>
        /// <param name="pPipeStream"></param>
        public virtual void OnDisconnected(AbstractConnectionService pPipeStream)
        {
            try
            {
                Monitor.Enter(_clientConnectionStatusLock);
                NamePipeConnected = false;
                // Clearing the flag lets the next Connect call start the pipe again.
                _tryingToConnect = false;
                if(ConnectClient != null && ConnectClient.ContainsKey(ClientID))
                {
                    ConnectClient.Remove(ClientID);
                }
                Log.Info("Named Pipe server disconnected : '" + GetPipeName()+"'");
            }
            catch (Exception ex)
            {
                Log.Error("Unable to disconnect for clientId : '" + ClientID + "'.Error : " + ex.Message);
            }
            finally
            {
                // Setting the event wakes any SendMessage still blocked on a reply that will no
                // longer arrive.
                AutoResetEvent.Set();
                Monitor.Exit(_clientConnectionStatusLock);
                // This check runs after the lock is released. When no client is registered, the
                // process is ended with code 0.
                if (ConnectClient == null || ConnectClient.Count <= 0)
                    Program.Exit(0);
            }
        }
        public virtual string GetPipeName()
        {
            var pipeName = string.Empty;
            if (NamedPipeClient != null)
            {
                pipeName = NamedPipeClient.ToString();
                if (!string.IsNullOrEmpty(pipeName))
                {
                    // Removes the endpoint label from the pipe's ToString text, e.g. "Namedpipe
                    // endpoint X" becomes "X".
                    pipeName = pipeName.Replace("Namedpipe endpoint", "")?.Trim();
                }
            }
            return pipeName;
        }
    }

    internal sealed class ThermalMonitorNamePipeClient : GraphicsNamedPipeClient<GraphicsTemperaturesModel>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ThermalMonitorNamePipeClient));
        protected override AutoResetEvent AutoResetEvent => _autoResetEvent;
        /// <summary>
        /// Static, so every thermal client instance waits on and sets the same event.
        /// </summary>
        private readonly static AutoResetEvent _autoResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Must stay equal to the ID the provider expects.
        /// </summary>
        public override string ClientID => "10b8fdb8-f6ed-40dd-acb6-2bef02c17daf-" + "ThermalProvider";
        /// <summary>
        /// Yields "ThermalMonitor", which is passed to CollectMonitorData along with the request
        /// arguments.
        /// </summary>
        protected override string MonitorProviderName => nameof(ThermalMonitor);

        public ThermalMonitorNamePipeClient()
        {
        }

        public override bool Connect()
        {
           bool status = false;
           try
           {
                // Clearing the shared flag first makes base.Connect always attempt Start. Any
                // exception it throws is logged here and reported as false.
                _tryingToConnect = false;
                status =base.Connect();
           }
           catch (Exception ex)
            {
                Log.Error($"ThermalProviderNamePipeClient::Connect, Unable to connect Name Pipe '{NamedPipeClient}'.Error :: {ex.Message}");
            }
            Log.Info($"ThermalProviderNamePipeClient::Connect for namepipe '{ClientID}' status : '{status}'");
            return status;
        }
    }

    /// <summary>
    /// Lets the wrapper's dictionary hold clients of any model type behind a single interface.
    /// </summary>
    interface IGraphicsNamedPipeClient
    {
        bool Connect();
        bool SendMessage(string pMessage);
        void OnDisconnected(AbstractConnectionService pPipeStream);
        string OnMessageReceived(AbstractConnectionService sender, string pMessage);

    }
}
