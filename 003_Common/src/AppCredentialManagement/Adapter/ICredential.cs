using System;
using System.Security;
using Common.Infrastructure;

namespace Common.AppCredentialManagement.Adapter
{
    /// <summary>
    /// Numeric values follow the credential manager types.
    /// </summary>
    public enum CredentialType : uint
    {
        None                    = 0,
        Generic                 = 1,
        DomainPassword          = 2,
        DomainCertificate       = 3,
        DomainVisiblePassword   = 4
    }

    /// <summary>
    /// Session credentials last only for the logon session.
    /// </summary>
    public enum PersistenceType : uint
    {
        Session       = 1,
        LocalComputer = 2,
        Enterprise    = 3
    }

    /// <summary>
    /// The object holds a password, so the caller disposes it.
    /// </summary>
    [NoIocRegistrationRequired]
    public interface ICredential : IDisposable
    {
        string Target { get; set; }
        string Username { get; set; }
        String Password { get; set; }
        SecureString SecurePassword { get; set; }

        CredentialType Type { get; set; }
        PersistenceType PersistenceType { get; set; }

        /// <summary>
        /// Error code of the last failed operation.
        /// </summary>
        int LastError { get; }

        /// <summary>
        ///     If the credential type is CredentialType.Generic and nothing exists in the
        ///     Windows Credential Manager with the target name specified the function will
        ///     set the Username and Password properties to empty strings rather than returning
        ///     false. This allows existing code that sets a credential object's username and
        ///     password properties before load to work under the CredMan API.  If the credential
        ///     type is CredentialType.Generic and nothing exists the function will return
        ///     true.  For all other credential types if the target does not exist the function
        ///     will return false. If any other error occurs the function will return false and
        ///     must be examined via GetLastError().
        /// </summary>
        bool Load();
        /// <summary>
        /// Returns false on failure; LastError then holds the reason.
        /// </summary>
        bool Delete();
        /// <summary>
        /// Returns false on failure.
        /// </summary>
        bool Save();
    }
}
