using App.Core.Migrations.PrefixLuidWithDriveLetterMigrationStep;
using App.Core.Services;
using Common.DB.Encryption;
using Common.IoC;
using Common.Services.AppService;
using Common.Services.HashEncryptionService;
using UserEncryption = App.Core.Migrations.PrefixLuidWithDriveLetterMigrationStep.UserEncryption;

namespace Pririnor.App.Migrations
{
    /// <summary>
    /// Prefixes stored LUIDs with the drive letter, using user encryption with Base64 encoding.
    /// </summary>
    public class Pririnor_2_3_0_0_To_2_4_0_0_Migration : IModernVersionMigration
    {
        public string FromVersion => "2.3.0.0";

        public string ToVersion => "2.4.0.0";

        /// <summary>
        /// Built when the class is constructed, so IAppService and IHashEncryptionService must be
        /// registered before the provider yields it.
        /// </summary>
        private readonly PrefixLuidWithDriveLetterMigrationStep _prefixLuidWithDriveLetterMigrationStep = new PrefixLuidWithDriveLetterMigrationStep(
            IoCContainer.Resolve<IAppService>(), 
            new UserEncryption(
                IoCContainer.Resolve<IHashEncryptionService>(), 
                new Base64UserEncryptionEncoding()));

        public MigrationResult Execute()
        {
            return _prefixLuidWithDriveLetterMigrationStep.Execute();
        }
    }
}
