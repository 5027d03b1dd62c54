using Common.DB.Models;
using System;

namespace Core.DB
{
    /// <summary>
    /// Stores the accounts of signed-in users; GetActiveUser returns the current one.
    /// </summary>
    public interface IUserRepository : IRepository<User>
    {
        /// <summary>
        /// Logs out the account with the given id.
        /// </summary>
        void Logout(string accountId);
        User GetActiveUser();
        User GetUserByAccountId(string account);
        void InitializeDatabase();
        long Insert(User user);
        long Update(User model);
        string GetFullDbPath();
        /// <summary>
        /// Retrieve User by syncFolderPath
        /// </summary>
        /// <param name="syncFolderPath"> - SyncFolderFullPath</param>
        User GetUserBySyncFolderPath(string syncFolderPath);
        /// <summary>
        /// Deletes every stored user.
        /// </summary>
        void DeleteAll();
        /// <param name="accountId">The identifier of the user's account.</param>
        void UpdateAccessTokenByAccountId(string accountId, string accessToken, DateTime accessTokenExpirationDate);
    }
}
