using App.Core.Services;

namespace Pririnor.App.Migrations
{
    public class Pririnor_1_1_0_0_To_1_2_0_0_Migration : IVersionMigration
    {
        /// <summary>
        /// Declared as init-only auto properties, unlike the other migrations, but the version
        /// values behave the same.
        /// </summary>
        public string FromVersion { get; } = "1.1.0.0";

        public string ToVersion { get; } = "1.2.0.0";

        //Methods
        public virtual MigrationResult Execute()
        {
            return MigrationResult.Success;
        }
    }
}
