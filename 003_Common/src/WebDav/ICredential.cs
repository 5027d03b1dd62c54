using System;
using System.Security;

namespace Common.WebDav
{
    /// <summary>
    /// One stored credential: target, user name, SecureString password, type and persistence. Load,
    /// Save and Delete each report success as a bool, and the credential is disposable.
    /// </summary>
    public interface ICredential : IDisposable
    {
        string Target { get; set; }
        string Username { get; set; }
        SecureString SecurePassword { get; set; }
        CredentialType Type { get; set; }
        PersistenceType PersistenceType { get; set; }
        bool Load();
        bool Delete();
        bool Save();
    }
}
