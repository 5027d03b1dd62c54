using System.Collections.Generic;
using System.Linq;
using App.Core.Migrations;
using App.Core.Migrations.AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep;
using App.Core.Migrations.DeleteInvalidLocalMemberMigrationStep;
using App.Core.Migrations.DeleteOldUserDbColumnsMigrationStep;
using App.Core.Migrations.Helper;
using App.Core.Migrations.UserDbEncryptionMigrationStep;
using App.Core.Services;
using Common.Logging;
using Pririnor.App.Migrations.Classes;

namespace Pririnor.App.Migrations
{
    public class Pririnor_1_2_0_0_To_1_3_0_0_Migration : IVersionMigration
    {
        private readonly IMigrationStep _deleteInvalidLocalMemberMigrationStep;
        private readonly IMigrationStep _deleteOldUserDbColumnsMigrationStep;
        public string FromVersion { get; } = "1.2.0.0";
        public string ToVersion { get; } = "1.3.0.0";

        public Pririnor_1_2_0_0_To_1_3_0_0_Migration(ILogger logger, string appName)
        {
            _deleteInvalidLocalMemberMigrationStep = new DeleteLocalMembersWithPidButNoCloudMemberMigrationStep(logger, new RepositoryPathProvider(), appName);
            _deleteOldUserDbColumnsMigrationStep = new DeleteOldUserDbColumnsMigrationStep(logger, new PririnorUserDbPathProvider());
        }

        public virtual MigrationResult Execute()
        {
            var migrationSteps = new List<IMigrationStep>
            {
                _deleteInvalidLocalMemberMigrationStep,
                _deleteOldUserDbColumnsMigrationStep,
            };

            // Max consumes the whole sequence, so every step runs in list order whatever earlier
            // steps return, and the highest MigrationResult value is returned; an exception from a
            // step stops the rest.
            return migrationSteps.Select(migrationStep => migrationStep.Execute()).Max();
        }
    }
}
