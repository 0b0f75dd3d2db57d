/*
 * Tests the program's named-pipe traffic from inside the test process. A lazily built provider
 * pipe is connected once to the program's graphics-monitor client and is shared by both tests. One
 * test sends request strings and checks the replies. The other calls the power form's non-public
 * WndProc through reflection and checks what the provider then receives.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using CoreHost;
using IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicDataModel;
using TouchpointGpuInfo.Helper;
using TouchpointGpuInfo.Util;
using static IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicEnums;
using Xunit;

namespace TouchpointGpuInfo.Tests
{
    public class PipeTests
    {
        /// <summary>
        /// The provider's graphics-monitor pipe with the program's client connected. Both stay up
        /// for the whole run: when the last connected client sees a disconnect, the program exits.
        /// </summary>
        private static readonly Lazy<ProviderPipe> Provider = new Lazy<ProviderPipe>(() =>
        {
            var provider = new ProviderPipe(CoreHostProgram.PipePrefix + "GraphicsProvider");
            // The provider pipe must already exist when the client connects, so this comes after
            // the constructor. The provider then waits on the connection.
            Assert.True(GraphicsHelper.Instance.CreateNamedPipeClientInstance(NamedPipeClientEnum.GraphicsMonitor).Connect());
            Assert.True(provider.WaitForConnection());
            return provider;
        });

        [Fact]
        public void ProviderMessagesAreAnsweredOverThePipe()
        {
            var reply = JsonConverter.DeserializeObject<GraphicsBaseModel[]>(Provider.Value.Request("-m CollectMonitorData -a 10DE"));
            // The array is declared as the base model type, but its single element must come back
            // as the monitor subtype.
            Assert.IsType<GraphicsMonitorModel>(Assert.Single(reply));
            Assert.Equal("Nvidia", reply[0].Manufacturer);
            // Replies are compared as plain strings and Assert.Equal is case-sensitive, so "true"
            // here and "True" below are distinct expected answers.
            Assert.Equal("true", Provider.Value.Request("-m Ping -c Core"));
            Assert.Equal("True", Provider.Value.Request("-m LoadHW -a 1002"));
        }

        [Fact]
        public void PowerBroadcastsAreSentToTheConnectedProvider()
        {
            var provider = Provider.Value;
            var form = GPUInfoPowerForm.Instance;
            // WndProc is not public, so it can only be reached by reflection with Instance and
            // NonPublic.
            var wndProc = typeof(GPUInfoPowerForm).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var (powerEvent, expected) in new[] { (0x0004, "Suspend"), (0x0012, "Resume") })
            {
                // Message number 0x0218 is sent once for each wParam value. Each Receive must
                // return the paired string, in this order.
                wndProc.Invoke(form, new object[] { Message.Create(form.Handle, 0x0218, (IntPtr)powerEvent, IntPtr.Zero) });
                Assert.Equal(expected, provider.Receive());
            }
        }
    }
}
