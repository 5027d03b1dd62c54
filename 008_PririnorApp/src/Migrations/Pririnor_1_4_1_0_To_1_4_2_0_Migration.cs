using App.Core.Services;

namespace Pririnor.App.Migrations
{
    public class Pririnor_1_4_1_0_To_1_4_2_0_Migration : IVersionMigration
    {
        public string FromVersion => "1.4.1.0";
        public string ToVersion => "1.4.2.0";

        public MigrationResult Execute()
        {
            return MigrationResult.Success;
        }
    }
}
