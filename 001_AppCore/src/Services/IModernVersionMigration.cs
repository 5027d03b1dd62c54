/*
 * A from and to version string pair plus an Execute that returns a MigrationResult.
 */
namespace App.Core.Services
{
    public interface IModernVersionMigration
    {
        string FromVersion { get; }

        string ToVersion { get; }

        MigrationResult Execute();
    }
}
