/*
 * Loads, saves and deletes one credential, chosen by target and type, through CredentialManager on
 * Windows and WindowsHost.CredentialManager elsewhere. Each operation runs through Run, which
 * turns a Win32Exception into a false result and records its native code in LastError, so callers
 * check the bool and then LastError. The enum properties are cast by value to the library's enums.
 */
using System;
using System.ComponentModel;
using System.Security;
using Meziantou.Framework.Win32;

namespace Common.AppCredentialManagement.Adapter
{
    /// <summary>
    /// One entry of the Windows Credential Manager, read and written through
    /// Meziantou.Framework.Win32.CredentialManager on Windows, elsewhere through the Windows host
    /// stand-in (stubs/WindowsHost). Failures are reported through
    /// the return values and LastError.
    /// </summary>
    public class CredentialAdapter : ICredential
    {
        public string Target { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Generic and LocalComputer are kept when a creator sets neither.
        /// </summary>
        public CredentialType Type { get; set; } = CredentialType.Generic;
        public PersistenceType PersistenceType { get; set; } = PersistenceType.LocalComputer;
        public int LastError { get; private set; }

        public SecureString SecurePassword
        {
            get
            {
                // Each read builds a new read-only copy from Password, empty when Password is
                // null; the caller owns that copy.
                var secure = new SecureString();
                foreach (var c in Password ?? string.Empty)
                {
                    secure.AppendChar(c);
                }
                secure.MakeReadOnly();
                return secure;
            }
            set => Password = value == null ? null : new System.Net.NetworkCredential(string.Empty, value).Password;
        }

        public bool Load()
        {
            return Run(() =>
            {
                var credential = OperatingSystem.IsWindows()
                    ? CredentialManager.ReadCredential(Target, (Meziantou.Framework.Win32.CredentialType)Type)
                    : WindowsHost.CredentialManager.ReadCredential(Target, (Meziantou.Framework.Win32.CredentialType)Type);
                // A missing credential clears Username and Password. Only a Generic one counts as
                // success, so a missing entry of another type returns false with LastError 0.
                if (credential == null)
                {
                    Username = string.Empty;
                    Password = string.Empty;
                    return Type == CredentialType.Generic;
                }

                Username = credential.UserName;
                Password = credential.Password;
                return true;
            });
        }

        public bool Delete() => Run(() => OperatingSystem.IsWindows()
            ? CredentialManager.TryDeleteCredential(Target, (Meziantou.Framework.Win32.CredentialType)Type)
            : WindowsHost.CredentialManager.TryDeleteCredential(Target, (Meziantou.Framework.Win32.CredentialType)Type));

        public bool Save()
        {
            return Run(() =>
            {
                if (OperatingSystem.IsWindows())
                {
                    // A null Password is written as an empty one.
                    CredentialManager.WriteCredential(Target, Username, Password ?? string.Empty,
                        (CredentialPersistence)PersistenceType, (Meziantou.Framework.Win32.CredentialType)Type);
                }
                else
                {
                    WindowsHost.CredentialManager.WriteCredential(Target, Username, Password ?? string.Empty,
                        (CredentialPersistence)PersistenceType, (Meziantou.Framework.Win32.CredentialType)Type);
                }
                return true;
            });
        }

        private bool Run(Func<bool> action)
        {
            try
            {
                // Reset first so that LastError describes only this call.
                LastError = 0;
                return action();
            }
            catch (Win32Exception e)
            {
                // Only Win32Exception is caught; any other exception propagates to the caller.
                LastError = e.NativeErrorCode;
                return false;
            }
        }

        public void Dispose()
        {
            // Drops the password reference; the credential store itself is left untouched.
            Password = null;
        }
    }
}
