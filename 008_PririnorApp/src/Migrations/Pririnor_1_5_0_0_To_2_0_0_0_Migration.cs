using App.Core.Services;

namespace Pririnor.App.Migrations
{
    public class Pririnor_1_5_0_0_To_2_0_0_0_Migration : IVersionMigration
    {
        public string FromVersion => "1.5.0.0";
        public string ToVersion => "2.0.0.0";

        public MigrationResult Execute()
        {
            return MigrationResult.Success;
        }
    }
}
