/*
 * Stores User rows in the user database, encrypting fields on write and decrypting them on read
 * through IUserEncryption, guarded by a private lock. Lookups by account encrypt the account first
 * and compare ciphertext, so they depend on EncryptValue giving the same output for the same
 * input. Each operation opens a connection in a using block. The active user is the first row with
 * a non-empty refresh token, and Logout clears that token. Most methods log errors and return 0,
 * null or a blank user instead of throwing.
 */
using System;
using System.IO;
using System.Linq;
using Common.Adapter;
using Common.DB.Encryption;
using Common.DB.Models;
using Common.Logging;

namespace Core.DB
{
    public sealed class UserRepository : Repository<User>, IUserRepository
    {
        private readonly IUserEncryption _userEncryption;
        private readonly IFile _file;

        /// <summary>
        /// This lock belongs to this instance only and is not shared with the sync-database
        /// repositories.
        /// </summary>
        protected override object Locker { get; } = new object();

        public UserRepository(ILogger logger, IUserDbConnectionManager userDbConnectionManager,
            IUserEncryption userEncryption, IFile file) : base(logger, userDbConnectionManager)
        {
            _userEncryption = userEncryption;
            _file = file;
        }

        public string GetFullDbPath()
        {
            return DbConnectionManager.GetFullDbPath();
        }

        /// <summary>
        /// Unlike the other methods here, a failure deletes the database file and is then rethrown
        /// to the caller.
        /// </summary>
        public void InitializeDatabase()
        {
            Log.Debug("InitializeDatabase start");

            var dbPath = GetFullDbPath();

            try
            {
                using (var conn = DbConnectionManager.Connection())
                {
                    conn.CreateTable<User>();
                }
            }
            catch (Exception e)
            {
                Log.Error("Failed to create database user.db.", e);

                if (File.Exists(dbPath))
                {
                    _file.Delete(dbPath);
                }

                throw;
            }

            Log.Debug("InitializeDatabase end");
        }

        public void Logout(string accountId)
        {
            try
            {
                lock (Locker)
                {
                    using (var db = DbConnectionManager.Connection())
                    {
                        // The parameter is encrypted to match the stored value. Clearing
                        // RefreshToken makes GetActiveUser skip this user, and errors are only
                        // logged.
                        accountId = _userEncryption.EncryptValue(accountId);
                        db.Execute($"UPDATE user SET RefreshToken='' WHERE Account=?", accountId);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Failed to reset refresh token in user.db.", e);
            }
        }

        public User GetActiveUser()
        {
            Log.Debug("GetActiveUser start");
            // If the query throws, this blank User is what gets decrypted and returned. If no row
            // matches, FirstOrDefault yields null and null is returned.
            var user = new User();
            try
            {
                lock (Locker)
                {
                    using (var db = DbConnectionManager.Connection())
                    {
                        user = db.Table<User>().FirstOrDefault(u => u.RefreshToken != "");
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Cannot get active user from db", e);
            }

            if (user != null)
            {
                user = _userEncryption.DecryptUser(user);
            }

            Log.Debug("GetActiveUser end");
            return user;
        }

        /// <summary>
        /// This hides the base Update rather than overriding it. Through a UserRepository reference
        /// it encrypts first and returns 0 on failure, while a call through a
        /// Repository&lt;User&gt; reference reaches the base version.
        /// </summary>
        public long Update(User user)
        {
            Log.Debug("Update start");
            long id = 0;
            try
            {
                lock (Locker)
                {
                    user = _userEncryption.EncryptUser(user);

                    using (var db = DbConnectionManager.Connection())
                    {
                        id = db.Update(user);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Cannot update user " + user.Account, e);
            }

            Log.Debug("Update end");

            return id;
        }

        public long Insert(User user)
        {
            Log.Debug("Insert start");
            long id = 0;
            try
            {
                lock (Locker)
                {
                    // The encrypted object is kept separate from the caller's. Copying its Id back
                    // afterwards lets the caller see the new Id even if EncryptUser returns a
                    // different instance.
                    var encryptedUser = _userEncryption.EncryptUser(user);

                    using (var db = DbConnectionManager.Connection())
                    {
                        // This returns what the connection's Insert reports, which the base class
                        // treats as a row count, not the new Id.
                        id = db.Insert(encryptedUser);
                        user.Id = encryptedUser.Id;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Cannot insert user " + user.Account, e);
            }

            Log.Debug("Insert end");

            return id;
        }

        public User GetUserBySyncFolderPath(string syncFolderPath)
        {
            // As in GetActiveUser, an exception leaves this blank User to be decrypted and
            // returned, while no match returns null.
            var user = new User();
            try
            {
                lock (Locker)
                {
                    using (var conn = DbConnectionManager.Connection())
                    {
                        user = conn.Table<User>().FirstOrDefault(u => u.SyncFolderPath == syncFolderPath);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Cannot get user by syncFolderPath " + syncFolderPath, e);
            }

            if(user != null)
            {
                user = _userEncryption.DecryptUser(user);
            }
            return user;

        }

        public User GetUserByAccountId(string account)
        {
            Log.Debug("GetUserByAccountId start");
            var user = GetEncryptedUserByAccountId(account);
            if(user != null)
            {
                user = _userEncryption.DecryptUser(user);
            }
            Log.Debug("GetUserByAccountId end");
            return user;
        }

        /// <summary>
        /// A missing user throws ArgumentException, and update failures are not caught, unlike the
        /// other writers.
        /// </summary>
        public void UpdateAccessTokenByAccountId(string accountId, string accessToken, DateTime accessTokenExpirationDate)
        {
            var user = GetEncryptedUserByAccountId(accountId);
            if(user == null)
            {
                throw new ArgumentException("User with accountId " + accountId + " does not exist");
            }

            lock(Locker)
            {
                // The row was loaded still encrypted, so only the new token is encrypted here.
                // Calling EncryptUser on the row would encrypt its other fields a second time.
                var encryptedAccessToken = _userEncryption.EncryptValue(accessToken);
                user.AccessToken = encryptedAccessToken;
                user.AccessTokenExpirationDate = accessTokenExpirationDate;

                using (var db = DbConnectionManager.Connection())
                {
                    db.Update(user);
                }
            }
        }

        /// <summary>
        /// Returns the stored, still-encrypted row, or null on no match or error.
        /// </summary>
        private User GetEncryptedUserByAccountId(string account)
        {
            User user = null;
            try
            {
                lock (Locker)
                {
                    account = _userEncryption.EncryptValue(account);
                    using (var conn = DbConnectionManager.Connection())
                    {
                        user = conn.Table<User>().FirstOrDefault(u => u.Account == account);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Cannot get user by account id " + account, e);
            }
            return user;

        }

    }
}
