/*
 * Execute reads every row of user.db, closes that database, and runs PrefixLuids once per user
 * inside its own try block. PrefixLuids works in the folder named after the decrypted account. It
 * first rewrites the multifolder roots in multifolder.db while keeping their old bare LUIDs. It
 * then uses those old values to prefix the matching subtrees in sync.db, and finally prefixes
 * everything left.
 */
using System.IO;
using App.Core.Services;
using Common;
using Common.IoC;
using Common.Logging;
using Common.Services.AppService;
using SQLite;
using User = Common.DB.Models.User;

namespace App.Core.Migrations.PrefixLuidWithDriveLetterMigrationStep
{
    /// <summary>
    /// Turns the stored LUIDs of every account from the bare file index ("10000002A") into the
    /// drive-letter form ("C-10000002A"). Members below a multifolder root take the drive of that
    /// folder's local path, the rest the drive of the account's sync folder. A failure on one account
    /// is logged and the others are still migrated.
    /// </summary>
    public class PrefixLuidWithDriveLetterMigrationStep
    {
        /// <summary>
        /// SQL fragment appended to a LUID column; any value already holding a '-' counts as
        /// migrated, so a second run leaves finished rows alone.
        /// </summary>
        private const string NotPrefixed = "NOT LIKE '%-%'";
        private readonly IAppService _appService;
        private readonly UserEncryption _userEncryption;
        private readonly ILogger _logger = IoCContainer.Resolve<ILogger>();

        public PrefixLuidWithDriveLetterMigrationStep(IAppService appService, UserEncryption userEncryption)
        {
            _appService = appService;
            _userEncryption = userEncryption;
        }

        public MigrationResult Execute()
        {
            try
            {
                List<User> users;
                // The false argument makes sqlite-net read DateTime columns as text rather than
                // ticks; the connection is closed before any account is touched.
                using (var userDb = new SQLiteConnection(Path.Combine(_appService.LocalApplicationDataRepositoriesFolderPath, "user.db"), false))
                {
                    users = userDb.Query<User>("SELECT * FROM User");
                }

                foreach (var user in users)
                {
                    try
                    {
                        PrefixLuids(user);
                    }
                    catch (Exception e)
                    {
                        _logger.Warn("Failed to prefix luids with drive letter for user {0}", user.Id, e);
                    }
                }
            }
            catch (Exception e)
            {
                // Reached only when reading user.db fails, since each user's errors are caught
                // inside the loop.
                _logger.Warn("Failed to execute migration step PrefixLuidWithDriveLetterMigrationStep", e);
                return MigrationResult.Failed;
            }

            return MigrationResult.Success;
        }

        private void PrefixLuids(User user)
        {
            var account = _userEncryption.DecryptUser(user).Account;
            var accountFolder = Path.Combine(_appService.LocalApplicationDataRepositoriesFolderPath, account);
            // An empty stored sync folder means the default one, whose first character becomes the
            // drive prefix.
            var syncFolderPath = string.IsNullOrEmpty(user.SyncFolderPath) ? _appService.DefaultSyncFolderPath : user.SyncFolderPath;
            var multifolderDbPath = Path.Combine(accountFolder, Constants.MultifolderDbName);
            var syncDbPath = Path.Combine(accountFolder, Constants.SyncDbName);

            // Stays empty without a multifolder.db, so every LUID in sync.db then gets the sync
            // folder's drive.
            var multifolderRoots = new List<(string Luid, string LocalPath)>();
            if (File.Exists(multifolderDbPath))
            {
                using var multifolderDb = new SQLiteConnection(multifolderDbPath, false);
                // Rows with an empty LocalPath are left out, because Prefix reads path[0].
                multifolderRoots = multifolderDb.Query<MultifolderRow>($"SELECT LocalMemberLuid, LocalPath FROM Multifolder WHERE LocalMemberLuid {NotPrefixed} AND LocalPath <> ''")
                    .Select(row => (row.LocalMemberLuid, row.LocalPath)).ToList();
                multifolderDb.RunInTransaction(() =>
                {
                    foreach (var root in multifolderRoots)
                    {
                        // Example: LocalPath "D:\Team" and LUID "10000002A" become "D-10000002A";
                        // the WHERE still matches the old bare value.
                        multifolderDb.Execute("UPDATE Multifolder SET LocalMemberLuid = ? WHERE LocalMemberLuid = ?", Prefix(root.LocalPath, root.Luid), root.Luid);
                    }
                });
            }

            if (!File.Exists(syncDbPath))
            {
                return;
            }

            using var syncDb = new SQLiteConnection(syncDbPath, false);
            syncDb.RunInTransaction(() =>
            {
                // Multifolder subtrees first: the drive of the sync folder must not claim them.
                foreach (var root in multifolderRoots)
                {
                    // Starts at the member whose bare LUID equals the root's old value and follows
                    // ParentId links down, prefixing every unprefixed member of that subtree with
                    // the root path's first character.
                    syncDb.Execute("WITH RECURSIVE Subtree(Id) AS (SELECT Id FROM LocalMember WHERE Luid = ? UNION ALL SELECT l.Id FROM LocalMember l JOIN Subtree s ON l.ParentId = s.Id) " +
                                   $"UPDATE LocalMember SET Luid = ? || '-' || Luid WHERE Id IN (SELECT Id FROM Subtree) AND Luid {NotPrefixed}", root.Luid, root.LocalPath.Substring(0, 1));
                }

                // Everything still bare gets the sync folder's first character, e.g. "C" for a
                // folder on C:; count is the number of rows changed.
                var count = syncDb.Execute($"UPDATE LocalMember SET Luid = ? || '-' || Luid WHERE Luid IS NOT NULL AND Luid {NotPrefixed}", syncFolderPath.Substring(0, 1));
                _logger.Info("Prefixed {0} luids with the drive letter of {1}", count, syncFolderPath);
            });
        }

        private static string Prefix(string path, string luid) => path[0] + "-" + luid;

        private class MultifolderRow
        {
            public string LocalMemberLuid { get; set; }
            public string LocalPath { get; set; }
        }
    }
}
