/*
 * Row type for the User table as this migration reads it, including the IsOwner column added by
 * the crypt-columns step. UserEncryptionCopy decrypts its string fields on a clone.
 */
using SQLite;

namespace App.Core.Migrations.AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep
{
    public class User
    {
        /// <summary>
        /// The primary key is generated by SQLite on insert.
        /// </summary>
        [AutoIncrement, PrimaryKey]
        public long Id { get; set; }
        public string Account { get; set; }
        public string Alias { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public string Home { get; set; }
        public string HomeId { get; set; }
        public bool IsAdmin { get; set; } = false;
        public bool IsOwner { get; set; } = false;
        public string RefreshToken { get; set; }
        public string UserKeyPassword { get; set; }
        public bool IsSelectiveSyncActive { get; set; } = false;
        public bool HasBackupEnabled { get; set; } = false;
        public string AccessToken { get; set; }
        public string SyncFolderPath { get; set; }
        public bool IsPublicFolderSyncEnabled { get; set; } = false;

        public User Clone()
        {
            // MemberwiseClone is shallow, but every field is a value type or an immutable string.
            // Reassigning fields on the clone never changes the original.
            return (User)MemberwiseClone();
        }
    }
}
