/*
 * Drives GraphicsHelper and ArgumentParser from the core's side. Saved manufacturer info is read
 * back from the JSON file that GraphicsManufacturerHelper reads on every call, and shared-memory
 * requests go through CoreHost's SharedMemoryChannel, which gives null after
 * CoreHostProgram.ReplyTimeout (3000 ms). That file lives in the temp data folder, so what one
 * test saves stays there for the others and for later runs.
 */
using System;
using System.Linq;
using CoreHost;
using IXVEVO.TouchpointAnalyticsClient.Commons.Helper;
using IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicDataModel;
using TouchpointGpuInfo.Helper;
using TouchpointGpuInfo.Util;
using static IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicEnums;
using Xunit;

namespace TouchpointGpuInfo.Tests
{
    public class GraphicsHelperTests
    {
        /// <summary>
        /// Assert.Equal compares these in order, so the saved status list must name the same
        /// classes in this exact order.
        /// </summary>
        private static readonly string[] DefaultClasses = { "GraphicsCard", "GraphicsMonitor", "GraphicsSettings", "ThermalMonitor", "Thermal" };

        /// <summary>
        /// The three shared-memory channels, served once for the whole test run.
        /// </summary>
        private static readonly Lazy<GraphicsHelper> Handlers = new Lazy<GraphicsHelper>(() =>
        {
            GraphicsHelper.Instance.StartGraphicsProviderHandler();
            return GraphicsHelper.Instance;
        });

        private static string Request(string channel, string id)
        {
            // Reading Handlers.Value starts the handlers before the first request, so a null reply
            // means only that no answer came within 3000 ms.
            Assert.NotNull(Handlers.Value);
            return SharedMemoryChannel.Get(channel).Request(id);
        }

        [Fact]
        public void CreateGpuHardwareInstanceSavesEachKnownVendorAndSkipsABadId()
        {
            // The unknown id 11111 leaves the result true; it is only left out of the saved file.
            Assert.True(GraphicsHelper.Instance.CreateGpuHardwareInstance("8086,10DE,11111"));

            var saved = new GraphicsManufacturerHelper().GraphicManufacturers;
            var intel = saved.Single(info => info.ManufacturerID == "8086");
            var nvidia = saved.Single(info => info.ManufacturerID == "10DE");
            Assert.Equal("Intel", intel.ManufacturerName);
            Assert.True(intel.DataUsingWMI);
            Assert.Equal("Nvidia", nvidia.ManufacturerName);
            Assert.Equal("nvml.dll", nvidia.DllPath);
            Assert.DoesNotContain(saved, info => info.ManufacturerID == "11111");
            foreach (var info in new[] { intel, nvidia })
            {
                Assert.Equal(DefaultClasses, info.ManufacturerStatusInfo.Select(status => status.Name));
                Assert.All(info.ManufacturerStatusInfo, status => Assert.True(status.Status));
            }
        }

        [Fact]
        public void AMissingArgumentKeyGivesAnEmptyValue()
        {
            ArgumentParser.SplitMethodInfo("-m Ping");
            Assert.Equal(MethodNameEnum.Ping, ArgumentParser.MethodName);
            Assert.Equal(string.Empty, ArgumentParser.Arguments);
            Assert.Equal(string.Empty, ArgumentParser.ProviderName);
        }

        /// <summary>
        /// AMD is checked on GraphicsSettings, so the Thermal status that another test clears for
        /// 1002 in the shared file does not change this case.
        /// </summary>
        [Theory]
        [InlineData("GraphicsCard", "10DE", typeof(GraphicsCardModel), "Nvidia")]
        [InlineData("GraphicsSettings", "1002", typeof(GraphicsSettingsModel), "AMD")]
        [InlineData("GraphicsTemperature", "8086", typeof(GraphicsTemperaturesModel), "Intel")]
        public void EachChannelAnswersWithTheVendorsModel(string channel, string id, Type model, string manufacturer)
        {
            var reply = JsonConverter.DeserializeObject<GraphicsBaseModel[]>(Request(channel, id));
            Assert.IsType(model, Assert.Single(reply));
            Assert.Equal(manufacturer, reply[0].Manufacturer);
        }

        [Fact]
        public void AnUnknownIdGetsAnEmptyArray()
        {
            Assert.Equal("[]", Request("GraphicsCard", "11111"));
        }

        [Fact]
        public void AClassWhoseSavedStatusIsFalseGetsAnEmptyArray()
        {
            // Saves an entry for 1002 first, because with nothing saved for a manufacturer the
            // status check gives true.
            GraphicsHelper.Instance.CreateGpuHardwareInstance("1002");
            var helper = new GraphicsManufacturerHelper();
            var saved = helper.GraphicManufacturers;
            saved.Single(info => info.ManufacturerID == "1002").ManufacturerStatusInfo.Single(status => status.Name == "Thermal").Status = false;
            helper.SaveCurrentManufactureInfo(saved);

            // The test expects the temperature channel to follow the Thermal entry; the false
            // status stays in the file after the test.
            Assert.Equal("[]", Request("GraphicsTemperature", "1002"));
        }

        [Theory]
        [InlineData("GraphicsSettings")]
        [InlineData("GraphicsTemperature")]
        public void AnEmptyRequestIsReleasedInTimeAndTheChannelStillAnswers(string channel)
        {
            // A blank id must still be answered in time, and the next request shows the channel
            // still works.
            Assert.NotNull(Request(channel, " "));
            Assert.Contains("Nvidia", Request(channel, "10DE"));
        }
    }
}
