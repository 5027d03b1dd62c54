/*
 * Serves two migration lists: IVersionMigration items through an obsolete method, and
 * IModernVersionMigration items, which carry from and to version strings.
 */
using App.Core.Services;

namespace App.Core.Migrations
{
    public interface IMigrationProvider
    {
        [Obsolete("Use GetMigrationsAfterNetChange for Migrations after .Net 6 (Version 6.2.0.0)")]
        IEnumerable<IVersionMigration> GetMigrations();

        IEnumerable<IModernVersionMigration> GetMigrationsAfterNetChange();
    }
}
