/*
 * CreateShareLink yields a string for an API path and a folder flag; UpdateShare returns the
 * updated Share.
 */
using App.Core.Models;

namespace App.Core.HubCommunication.Shares
{
    public interface IShareCreateOrUpdateService
    {
        Task<string> CreateShareLink(string apiPath, bool isFolder);
        /// <summary>
        /// ttl and maxDownloads are nullable, and the password string comes with a separate
        /// hasPassword flag.
        /// </summary>
        Task<Share> UpdateShare(
            bool isFolder,
            string shareId,
            double? ttl,
            string password,
            bool hasPassword,
            bool writable,
            long? maxDownloads);
    }
}
