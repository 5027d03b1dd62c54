/*
 * Exposes one read-only path string.
 */
namespace App.Core.Migrations.UserDbEncryptionMigrationStep
{
    public interface IUserDbPathProvider
    {
        string FullDbPath { get; }
    }
}
