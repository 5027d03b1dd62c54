using Common.DB.Models;

namespace Core.DB
{
    /// <summary>
    /// Stores WebDAV settings per account login name.
    /// </summary>
    public interface IWebDavRepository
    {
        /// <param name="account">The login name of the account.</param>
        WebDavConfig GetConfigByAccount(string account);
        /// <param name="webDavConfig">The webDavConfig to insert or to update depending if it already exists</param>
        void InsertOrUpdateByAccount(WebDavConfig webDavConfig);
        /// <param name="account">The login name to delete the WebDav config of.</param>
        long DeleteConfigByAccount(string account);
        /// <summary>
        /// Creates the WebDAV config storage.
        /// </summary>
        void InitializeDatabase();
        /// <summary>
        /// - Updates all new fields in Database.
        /// - Contrary InsertOrUpdateByAccount, this methode checks for each field if the value is a default value and does not update it. E.g. if DavPort is -1 it does not update DavPort.
        /// </summary>
        /// <param name="webDavConfig">The webDavConfig to update</param>
        void UpdateWebDavConfig(WebDavConfig webDavConfig);
    }
}
