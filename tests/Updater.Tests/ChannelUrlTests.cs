/*
 * Builds a ChannelUrlSelector over a ChannelConfigHandler whose channel file is mocked, and checks
 * which base URL each channel file text leads to and which file name each getter appends.
 */
using System;
using Moq;
using Updater.Common.Adapter;
using Updater.Common.Logging;
using Updater.Common.Services;
using Updater.Common.Services.ChannelConfigHandler;
using Updater.Common.Services.ChannelUriSelector;
using Xunit;

// One test at a time: two tests set the process-wide PRIRINOR_UPDATE_URL, and a parallel run once
// ended in a native crash (SIGSEGV) of Mono 6.8.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Updater.Tests
{
    public class ChannelUrlTests
    {
        /// <summary>
        /// A null text makes the channel file missing; any other text is returned as its content.
        /// </summary>
        private static ChannelUrlSelector Selector(string channelFileText)
        {
            var settings = new PririnorUpdaterSettings();
            var file = new Mock<IFile>();
            file.Setup(f => f.Exists(settings.ChannelConfigPath)).Returns(channelFileText != null);
            file.Setup(f => f.ReadAllText(settings.ChannelConfigPath)).Returns(channelFileText);
            return new ChannelUrlSelector(new ChannelConfigHandler(settings, file.Object, Mock.Of<ILogger>()), settings);
        }

        [Fact]
        public void TheChannelFileChoosesTheBaseUrlAndAnythingElseFallsBackToProduction()
        {
            var settings = new PririnorUpdaterSettings();
            var production = settings.UpdateConfigUrls[Updater.Common.Enumerations.ChannelType.production];
            var test = settings.UpdateConfigUrls[Updater.Common.Enumerations.ChannelType.test];

            // Only the exact lower-case "test" selects the test base URL; a missing file, "5" and
            // "Test" all fall back to production.
            Assert.Equal(test + "updateConfig.xml", Selector("test").GetUpdateConfigUrlForCurrentChannel());
            Assert.Equal(test + "pririnor_fenbenix.exe", Selector("test").GetSetupUrlForCurrentChannel());
            Assert.Equal(production + "ZenvaTia.exe", Selector(null).GetMaintenanceServiceUrlForCurrentChannel());
            Assert.Equal(production + "prenotification.html", Selector("5").GetPreNotificationUrlForCurrentChannel());
            Assert.Equal(production + "PRIRINOR FenbeNix Update.exe", Selector("Test").GetUpdaterUrlForCurrentChannel());
        }
    }
}
