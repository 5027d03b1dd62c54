using App.Core.Services;

namespace Pririnor.App.Migrations
{
    /// <summary>
    /// Nothing to change at this version step; it exists so the version chain has no gap.
    /// </summary>
    public class Pririnor_1_4_0_0_To_1_4_1_0_Migration : IVersionMigration
    {
        public string FromVersion => "1.4.0.0";
        public string ToVersion => "1.4.1.0";

        public MigrationResult Execute()
        {
            return MigrationResult.Success;
        }
    }
}
