using System.Collections.Generic;
using System.Linq;
using App.Core.Migrations;
using App.Core.Migrations.AddConsentToUserDbMigrationStep;
using App.Core.Migrations.Helper;
using App.Core.Services;
using Common.Adapter;
using Common.Adapter.PathTooLongValidator;
using Common.Logging;
using Common.Services;
using Common.Services.AppService;
using Common.Services.SettingsRepository;
using Common.Services.SettingsService;
using Common.Services.SystemPathBuilder;
using Pririnor.App.Migrations.Classes;
using Pririnor.Shared;

namespace Pririnor.App.Migrations
{
    public class Pririnor_2_0_0_0_To_2_1_0_0_Migration : IVersionMigration
    {
        public string FromVersion => "2.0.0.0";
        public string ToVersion => "2.1.0.0";

        private readonly IMigrationStep _addConsentToUserDbMigrationStep;
        private readonly IMigrationStep _removeSendUserStatisticsFromSettingsMigrationStep;

        public Pririnor_2_0_0_0_To_2_1_0_0_Migration(ILogger logger)
        {
            var pathTooLongValidator = new PathTooLongValidator();
            // One PathTooLongValidator is shared by all adapters, while the settings repository
            // gets its own FileAdapter instead of this one.
            var file = new FileAdapter(pathTooLongValidator);
            var sqliteScriptCreator = new SqliteScriptCreator();
            var appService = new AppService(new SystemPathBuilder());
            var settingsFactory = new SettingsFactory(new AppVersionService());
            var settingsRepository = new SettingsRepository(logger, new FileAdapter(pathTooLongValidator), appService, new PathAdapter(pathTooLongValidator), settingsFactory, new JsonConvertAdapter());

            _addConsentToUserDbMigrationStep = new AddConsentToUserDbMigrationStep(logger, new PririnorUserDbPathProvider(), sqliteScriptCreator);
            // Despite the field name, this holds a ResetSettingsMigrationStep working through the
            // hand-built settings repository.
            _removeSendUserStatisticsFromSettingsMigrationStep = new ResetSettingsMigrationStep(logger, settingsRepository, appService, new PathAdapter(pathTooLongValidator), file);
        }

        public MigrationResult Execute()
        {
            // Seeding the list with Success means the result is never better than Success.
            var successResult = MigrationResult.Success;
            // Both steps run before any result is compared, so the second runs whatever the first
            // returns.
            var addConsentMigrationResult = _addConsentToUserDbMigrationStep.Execute();
            var resetSettingsResult = _removeSendUserStatisticsFromSettingsMigrationStep.Execute();

            var migrationResults = new List<MigrationResult>
            {
                successResult,
                addConsentMigrationResult,
                resetSettingsResult
            };

            // Equivalent to Max over the integer values: OrderByDescending puts the largest first.
            // For example, if both steps return Success, all three entries are equal and Success
            // is returned.
            return migrationResults.OrderByDescending(r => (int)r).First();
        }
    }
}
