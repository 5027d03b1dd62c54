using Moq;
using Updater.App.Adapter.CurrentThread;
using Updater.App.Models;
using Updater.App.Services;
using Updater.Common.Adapter;
using Updater.Common.Models;
using Updater.Common.Services;
using Xunit;

namespace Updater.Tests
{
    public class UpdateDecisionTests
    {
        [Fact]
        public void VersionsCompareNumericallyAndTheSystemCheckIsAtLeast()
        {
            var checker = new VersionChecker();
            var app = new AppConfig { Version = "1.9.0.0", UpdaterVersion = "2.0.0.0", MaintenanceServiceVersion = "3.0.0.0" };

            Assert.True(checker.NewVersionAvailable(app, new UpdateConfigPayload { Version = "1.10.0.0" }));
            Assert.False(checker.NewVersionAvailable(app, new UpdateConfigPayload { Version = "1.9.0.0" }));
            Assert.False(checker.NewUpdaterVersionAvailable(app, new UpdaterUpdateConfigPayload { Version = "1.99.0.0" }));
            Assert.True(checker.NewMaintenanceServiceVersionAvailable(app, new UpdateServiceUpdateConfigPayload { Version = "3.0.0.1" }));

            var system = new SystemConfig { SystemVersion = "6.3.9600.0" };
            // With the check on, the system version must be at least the minimum; with it off, any
            // minimum passes.
            Assert.True(checker.SystemVersionCheck(system, true, "6.3.9600.0"));
            Assert.False(checker.SystemVersionCheck(system, true, "10.0.0.0"));
            Assert.True(checker.SystemVersionCheck(system, false, "10.0.0.0"));
        }

        private static ConfigService LoadConfigs(string newVersion, string lastMandatory, string updaterVersion)
        {
            var app = new AppConfig { Version = "1.0.0.0", UpdaterVersion = "1.0.0.0", MaintenanceServiceVersion = "1.0.0.0", Language = "en-US" };
            var appConfigHandler = new Mock<IAppConfigHandler>();
            appConfigHandler.Setup(h => h.LoadAppConfig()).Returns(app);
            appConfigHandler.Setup(h => h.IsAppConfigValid(app)).Returns(true);
            var downloader = new Mock<IDownloader>();
            downloader.Setup(d => d.DownloadUpdateConfig()).Returns(new UpdateConfig
            {
                MinimumSystemVersion = "6.1.7601.0",
                UpdateConfigPayload = new UpdateConfigPayload { Version = newVersion, LastMandatoryUpdate = lastMandatory },
                UpdaterUpdateConfigPayload = new UpdaterUpdateConfigPayload { Version = updaterVersion },
                UpdateServiceUpdateConfigPayload = new UpdateServiceUpdateConfigPayload { Version = "1.0.0.0" }
            });
            var systemConfigHandler = new Mock<ISystemConfigHandler>();
            systemConfigHandler.Setup(h => h.IsSystemConfigValid(It.IsAny<SystemConfig>())).Returns(true);

            var service = new ConfigService(appConfigHandler.Object, Mock.Of<ICurrentThread>(), downloader.Object, systemConfigHandler.Object,
                new VersionChecker(), new VersionFactory(), new UpdateConfigHandler(null));
            service.LoadConfigs();
            return service;
        }

        [Fact]
        public void AnUpdateIsMandatoryWhenTheAppIsBelowTheLastMandatoryVersionOrTheUpdaterIsOutdated()
        {
            var optional = LoadConfigs("1.0.0.5", "1.0.0.0", "1.0.0.0");
            Assert.True(optional.UpdateAvailable());
            Assert.False(optional.UpdateConfigPayload.Mandatory);

            Assert.True(LoadConfigs("1.0.0.5", "1.0.0.1", "1.0.0.0").UpdateConfigPayload.Mandatory);
            Assert.True(LoadConfigs("1.0.0.5", "1.0.0.0", "1.0.1.0").UpdateConfigPayload.Mandatory);
            // A downloaded version equal to the installed one offers no update.
            Assert.False(LoadConfigs("1.0.0.0", "1.0.0.0", "1.0.0.0").UpdateAvailable());
        }
    }
}
