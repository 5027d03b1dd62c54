/*
 * Supplies the user database path, user.db in the Data folder under the app's local application
 * data directory.
 */
using System;
using System.IO;
using App.Core.Migrations.UserDbEncryptionMigrationStep;

namespace Pririnor.App.Migrations.Classes
{
    public class PririnorUserDbPathProvider : IUserDbPathProvider
    {
        public string FullDbPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PRIRINOR FenbeNix\\Data\\user.db");
    }
}
