using App.Core.Services;

namespace Pririnor.App.Migrations
{
    public class Pririnor_2_4_2_0_To_2_5_0_0_Migration : IModernVersionMigration
    {
        public string FromVersion => "2.4.2.0";

        public string ToVersion => "2.5.0.0";

        public MigrationResult Execute()
        {
            return MigrationResult.Success;
        }
    }
}
