using System.Collections.Generic;
using System.Linq;
using App.Core.Migrations;
using App.Core.Migrations.AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep;
using App.Core.Migrations.DeleteInvalidLocalMemberMigrationStep;
using App.Core.Migrations.Helper;
using App.Core.Services;
using Autofac;
using Common.Adapter;
using Common.IoC;
using Common.Logging;
using Pririnor.App.Migrations.Classes;

namespace Pririnor.App.Migrations
{
    public class Pririnor_1_3_0_0_To_1_4_0_0_Migration : IVersionMigration
    {
        private readonly IMigrationStep _deleteLocalMemberWithoutLuidAndPidMigrationStep;
        private readonly IMigrationStep _userKeyMigrationStep;
        private readonly IMigrationStep _deactivateSendUserStatisticsMigrationStep;
        private readonly IMigrationStep _deleteOrphanedCryptMetadataMigrationStep;
        private readonly IMigrationStep _addWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep;
        private readonly IMigrationStep _renameIsPublicFolderSyncEnabledColumnMigrationStep;

        public string FromVersion => "1.3.0.0";
        public string ToVersion => "1.4.0.0";

        public Pririnor_1_3_0_0_To_1_4_0_0_Migration(ILogger logger, string appName, IFile file)
        {
            // Each step gets its own RepositoryPathProvider instance.
            _deleteLocalMemberWithoutLuidAndPidMigrationStep = new DeleteLocalMemberWithoutLuidAndPidMigrationStep(logger, new RepositoryPathProvider(), appName);
            _userKeyMigrationStep = new UserKeyMigrationStep(logger, appName, file);
            _deactivateSendUserStatisticsMigrationStep = new DeactivateSendUserStatisticsMigrationStep(new RepositoryPathProvider(), logger, new JsonConvertAdapter(), appName, file);
            _deleteOrphanedCryptMetadataMigrationStep = new DeleteOrphanedCryptMetadataMigrationStep(logger, new RepositoryPathProvider(), appName);
            // This constructor call resolves IHashEncryptionService and IUserEncryptionEncoding
            // from IoCContainer, so constructing the migration, which happens as MigrationProvider
            // enumerates, needs a built container.
            _addWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep =
                new AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep(
                    logger,
                    new PririnorUserDbPathProvider(),
                    new RepositoryPathProvider(),
                    new PasswordRepoCopy("webdav.cloudstorage.example"),
                    new WNetWrapperCopy("webdav.cloudstorage.example"),
                    new UserEncryptionCopy(IoCContainer.Resolve<Common.Services.HashEncryptionService.IHashEncryptionService>(), IoCContainer.Resolve<Common.DB.Encryption.IUserEncryptionEncoding>()),
                    appName);
            _renameIsPublicFolderSyncEnabledColumnMigrationStep = new RenameIsPublicFolderSyncEnabledColumnMigrationStep(logger, new PririnorUserDbPathProvider());
        }

        public MigrationResult Execute()
        {
            var migrationSteps = new List<IMigrationStep>
            {
                _deleteLocalMemberWithoutLuidAndPidMigrationStep,
                _userKeyMigrationStep,
                _deactivateSendUserStatisticsMigrationStep,
                _deleteOrphanedCryptMetadataMigrationStep,
                _addWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep,
                _renameIsPublicFolderSyncEnabledColumnMigrationStep
            };

            // Max consumes the whole sequence, so all six steps run whatever earlier ones return;
            // a step that throws aborts the remaining steps and this migration.
            return migrationSteps.Select(migrationStep => migrationStep.Execute()).Max();
        }
    }
}
