using System.Collections.Generic;

namespace Common.PasswordManagement
{
    /// <summary>
    /// Stores, reads and deletes WebDAV credentials by user name, either singly or all at once.
    /// </summary>
    public interface IPasswordRepository
    {
        void DeleteAllWebDavCredentials();
        void DeleteWebDavCredential(string userName);
        List<Credential> GetAllWebDavCredentials();
        Credential GetWebDavCredential(string userName);
        void StoreWebDavCredential(Credential credential);
    }
}
