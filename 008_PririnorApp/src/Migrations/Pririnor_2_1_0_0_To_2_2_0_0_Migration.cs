using App.Core.Services;

namespace Pririnor.App.Migrations
{
    public class Pririnor_2_1_0_0_To_2_2_0_0_Migration : IVersionMigration
    {
        public string FromVersion => "2.1.0.0";
        public string ToVersion => "2.2.0.0";

        public MigrationResult Execute()
        {
            return MigrationResult.Success;
        }
    }
}
