using App.Core.Migrations.Helper;
using App.Core.Services;
using Common.IoC;

namespace Pririnor.App.Migrations
{
    public class Pririnor_2_2_0_0_To_2_3_0_0_Migration : IModernVersionMigration
    {
        public string FromVersion => "2.2.0.0";

        public string ToVersion => "2.3.0.0";

        /// <summary>
        /// Initialized on construction from IoCContainer, so the container must be built before
        /// MigrationProvider enumerates.
        /// </summary>
        private readonly IMigrationStep _removeNotUsedSettingsOptionsStep = new ResetSettingsMigrationStep(IoCContainer.Resolve<Common.Logging.ILogger>(), IoCContainer.Resolve<Common.Services.SettingsRepository.ISettingsRepository>(), IoCContainer.Resolve<Common.Services.AppService.IAppService>(), IoCContainer.Resolve<Common.Adapter.IPath>(), IoCContainer.Resolve<Common.Adapter.IFile>());

        public MigrationResult Execute()
        {
            return _removeNotUsedSettingsOptionsStep.Execute();
        }
    }
}
