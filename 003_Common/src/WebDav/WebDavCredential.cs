using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Security;
using Meziantou.Framework.Win32;

namespace Common.WebDav
{
    /// <summary>
    /// A WebDAV login kept in the Windows Credential Manager under Target (Windows only). Load
    /// returns false when no entry exists.
    /// </summary>
    public class WebDavCredential : ICredential
    {
        public WebDavCredential(string target = null, string username = null, SecureString securePassword = null)
        {
            Target = target;
            Username = username;
            SecurePassword = securePassword;
        }

        public string Target { get; set; }
        public string Username { get; set; }
        public SecureString SecurePassword { get; set; }
        public CredentialType Type { get; set; } = CredentialType.Generic;
        public PersistenceType PersistenceType { get; set; } = PersistenceType.LocalComputer;

        public bool Load()
        {
            var credential = CredentialManager.ReadCredential(Target, (Meziantou.Framework.Win32.CredentialType)Type);
            if (credential == null)
            {
                return false;
            }

            Username = credential.UserName;
            SecurePassword = new NetworkCredential(string.Empty, credential.Password).SecurePassword;
            return true;
        }

        public bool Delete() => CredentialManager.TryDeleteCredential(Target, (Meziantou.Framework.Win32.CredentialType)Type);

        public bool Save()
        {
            try
            {
                var password = SecurePassword == null ? string.Empty : new NetworkCredential(string.Empty, SecurePassword).Password;
                CredentialManager.WriteCredential(Target, Username, password, (CredentialPersistence)PersistenceType,
                    (Meziantou.Framework.Win32.CredentialType)Type);
                return true;
            }
            catch (Win32Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
            SecurePassword?.Dispose();
        }
    }

    /// <summary>
    /// The generic credentials whose target matches the wildcard filter.
    /// </summary>
    public class WebDavCredentialSet : ICredentialSet
    {
        private readonly string _target;
        private List<ICredential> _credentials = new List<ICredential>();

        public WebDavCredentialSet(string target = null)
        {
            _target = target;
        }

        public ICredentialSet Load()
        {
            _credentials = CredentialManager.EnumerateCredentials(_target)
                .Where(c => c.CredentialType == Meziantou.Framework.Win32.CredentialType.Generic)
                .Select(c => (ICredential)new WebDavCredential(c.ApplicationName, c.UserName, new NetworkCredential(string.Empty, c.Password).SecurePassword))
                .ToList();
            return this;
        }

        public bool Any() => _credentials.Any();

        public IEnumerable<TResult> Select<TResult>(Func<ICredential, TResult> func) => _credentials.Select(func);

        public IEnumerator<ICredential> GetEnumerator() => _credentials.GetEnumerator();

        public void Dispose()
        {
            _credentials.ForEach(c => c.Dispose());
            _credentials.Clear();
        }
    }
}
