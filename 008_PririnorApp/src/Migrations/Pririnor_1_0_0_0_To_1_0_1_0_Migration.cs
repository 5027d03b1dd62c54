using App.Core.Services;

namespace Pririnor.App.Migrations
{
    /// <summary>
    /// Nothing to migrate; the step exists so the version chain stays continuous.
    /// </summary>
    public class Pririnor_1_0_0_0_To_1_0_1_0_Migration : IVersionMigration
    {
        public string FromVersion => "1.0.0.0";

        public string ToVersion => "1.0.1.0";

        public virtual MigrationResult Execute()
        {
            return MigrationResult.Success;
        }
    }
}
