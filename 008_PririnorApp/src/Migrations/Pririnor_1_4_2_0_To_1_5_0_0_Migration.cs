using System.Collections.Generic;
using System.Linq;
using App.Core.Migrations;
using App.Core.Migrations.ConvertDateTimeToTicksMigrationStep;
using App.Core.Migrations.Helper;
using App.Core.Migrations.SyncDbChangeTypeToIsFolderMigrationStep;
using App.Core.Services;
using Common.Logging;

namespace Pririnor.App.Migrations
{
    public class Pririnor_1_4_2_0_To_1_5_0_0_Migration : IVersionMigration
    {
        public string FromVersion => "1.4.2.0";
        public string ToVersion => "1.5.0.0";

        private readonly IMigrationStep _convertLocalMemberDateTimeToTicksMigrationStep;
        private readonly IMigrationStep _syncDbChangeTypeToIsFolderMigrationStep;

        public Pririnor_1_4_2_0_To_1_5_0_0_Migration(ILogger logger, string appName)
        {
            var dateTimeConverter = new DateTimeConverter();
            // Built here and used only by the date-time step; neither helper is shared with other
            // migrations.
            var sqliteScriptCreator = new SqliteScriptCreator();
            _convertLocalMemberDateTimeToTicksMigrationStep = new ConvertDateTimeToTicksMigrationStep(logger, new RepositoryPathProvider(), appName, dateTimeConverter, sqliteScriptCreator);
            _syncDbChangeTypeToIsFolderMigrationStep = new SyncDbChangeTypeToIsFolderMigrationStep(logger, new RepositoryPathProvider(), appName);
        }

        public MigrationResult Execute()
        {
            var migrationSteps = new List<IMigrationStep>
            {
                _convertLocalMemberDateTimeToTicksMigrationStep,
                _syncDbChangeTypeToIsFolderMigrationStep
            };

            // Max evaluates both steps whatever the first returns; an exception from the first
            // skips the second.
            return migrationSteps.Select(migrationStep => migrationStep.Execute()).Max();
        }
    }
}
