using App.Core.Services;

namespace Pririnor.App.Migrations._2_4_1_0_To_2_4_2_0
{
    public class Pririnor_2_4_1_0_To_2_4_2_0_Migration : IModernVersionMigration
    {
        public string FromVersion => "2.4.1.0";

        public string ToVersion => "2.4.2.0";

        public MigrationResult Execute()
        {
            return MigrationResult.Success;
        }
    }
}
