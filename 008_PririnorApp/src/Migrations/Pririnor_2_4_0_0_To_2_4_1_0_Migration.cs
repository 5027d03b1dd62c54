using App.Core.Services;

namespace Pririnor.App.Migrations
{
    public class Pririnor_2_4_0_0_To_2_4_1_0_Migration : IModernVersionMigration
    {
        public string FromVersion => "2.4.0.0";

        public string ToVersion => "2.4.1.0";

        public MigrationResult Execute()
        {
            return MigrationResult.Success;
        }
    }
}
