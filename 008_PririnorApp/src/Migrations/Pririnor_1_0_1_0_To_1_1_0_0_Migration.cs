using System.Linq;
using App.Core.Migrations.AddCryptColumnsToUserDbMigration;
using App.Core.Services;
using Pririnor.App.Migrations.Classes;
using Common.Logging;
using Common.IoC;
using Common.AppCredentialManagement;
using App.Core.Migrations.DeleteDuplicateEntriesMigrationStep;
using App.Core.Migrations.UserDbEncryptionMigrationStep;

namespace Pririnor.App.Migrations
{
    public class Pririnor_1_0_1_0_To_1_1_0_0_Migration : IVersionMigration
    {
        public string FromVersion => "1.0.1.0";

        public string ToVersion => "1.1.0.0";

        private readonly IMigrationStep _addCryptColumnsMigrationStep;
        private readonly IMigrationStep _userDbEncryptionMigrationStep;
        private readonly IMigrationStep _deleteDuplicateEntriesMigrationStep;

        public Pririnor_1_0_1_0_To_1_1_0_0_Migration(ILogger logger)
        {
            var pririnorUserDbPathProvider = new PririnorUserDbPathProvider();
            _addCryptColumnsMigrationStep = new AddCryptColumnsToUserDbMigrationStep(logger, pririnorUserDbPathProvider);
            // IAppCredentials and IAppSecretProtector come from the static container here, so both
            // must be registered before this migration is constructed.
            _userDbEncryptionMigrationStep = UserDbEncryptionMigrationStepFactory.CreateDefault(logger, pririnorUserDbPathProvider, IoCContainer.Resolve<IAppCredentials>(), IoCContainer.Resolve<IAppSecretProtector>());
            _deleteDuplicateEntriesMigrationStep = new DeleteDuplicateEntriesMigrationStep(IoCContainer.Resolve<ILogger>(), "PRIRINOR FenbeNix");
        }

        //Methods
        public virtual MigrationResult Execute()
        {
            // Max enumerates the whole Select, so all three steps run in list order even when one
            // returns a non-success result, and the highest MigrationResult value among them is
            // returned. A step that throws stops the steps after it.
            return new List<IMigrationStep>()
            {
                _addCryptColumnsMigrationStep,
                _userDbEncryptionMigrationStep,
                _deleteDuplicateEntriesMigrationStep
            }.Select(migrationStep => migrationStep.Execute()).Max();
        }

    } //class
}
