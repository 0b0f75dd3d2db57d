using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using System;
using System.Linq;
using System.Windows.Forms;
using TouchpointGpuInfo.System.IO.Pipe;

// ReSharper disable once CheckNamespace
namespace TouchpointGpuInfo
{
    /// <summary>
    /// Hidden window that stays up for the program's life and passes the machine's suspend and
    /// resume on to every connected pipe client.
    /// </summary>
    public class GPUInfoPowerForm : Form
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(GPUInfoPowerForm));
        private const int WM_POWERBROADCAST = 0x0218;
        private const int PBT_APMSUSPEND = 0x0004;
        private const int PBT_APMRESUMEAUTOMATIC = 0x0012;

        /// <summary>
        /// Created on first use, on the thread that runs the form's message loop.
        /// </summary>
        private static readonly Lazy<GPUInfoPowerForm> _instance = new Lazy<GPUInfoPowerForm>(() => new GPUInfoPowerForm());

        public static GPUInfoPowerForm Instance => _instance.Value;

        private GPUInfoPowerForm()
        {
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Never shown: the handle is still created so that the window gets its messages.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            if (!IsHandleCreated)
            {
                CreateHandle();
            }
            base.SetVisibleCore(false);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_POWERBROADCAST)
            {
                switch (m.WParam.ToInt32())
                {
                    case PBT_APMSUSPEND:
                        SendPowerMessage(GPUMessageEnum.Suspend);
                        break;
                    case PBT_APMRESUMEAUTOMATIC:
                        SendPowerMessage(GPUMessageEnum.Resume);
                        break;
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Sends the power event through every connected pipe client; with none it only logs.
        /// </summary>
        private static void SendPowerMessage(GPUMessageEnum message)
        {
            LOG.Info($"Power event '{message}' for {GraphicsNamedPipeClientWrapper.ConnectClient.Count} connected client(s)");
            foreach (var client in GraphicsNamedPipeClientWrapper.ConnectClient.Values.ToList())
            {
                try
                {
                    client.SendMessage(message.ToString());
                }
                catch (Exception ex)
                {
                    LOG.Error($"Error while sending '{message}' to '{client}' : {ex.Message}");
                }
            }
        }
    }
}
