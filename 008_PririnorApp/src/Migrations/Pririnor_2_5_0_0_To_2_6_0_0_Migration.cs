using App.Core.Migrations;
using App.Core.Services;
using Common.AppCredentialManagement;
using Common.IoC;

namespace Pririnor.App.Migrations
{
    public class Pririnor_2_5_0_0_To_2_6_0_0_Migration : IModernVersionMigration
    {
        /// <summary>
        /// All eight dependencies are resolved from IoCContainer when this migration is
        /// constructed, so the container must be configured first; a failed resolve fails
        /// construction, which happens as MigrationProvider enumerates.
        /// </summary>
        private readonly IMigrationStep _migrationStep = new MoveProxyCredentialsMigrationStep(
            IoCContainer.Resolve<Common.Logging.ILogger>(),
            IoCContainer.Resolve<Common.Adapter.IFile>(),
            IoCContainer.Resolve<Common.Services.AppService.IAppService>(),
            IoCContainer.Resolve<Common.Adapter.IPath>(),
            IoCContainer.Resolve<Common.Services.SettingsService.ISettingsFactory>(),
            IoCContainer.Resolve<Common.Adapter.IJsonConvert>(),
            IoCContainer.Resolve<Common.Services.SettingsService.ISettingsEncryption>(),
            IoCContainer.Resolve<IAppCredentials>()
        );

        public string FromVersion => "2.5.0.0";

        public string ToVersion => "2.6.0.0";

        public MigrationResult Execute()
        {
            return _migrationStep.Execute();
        }
    }
}
