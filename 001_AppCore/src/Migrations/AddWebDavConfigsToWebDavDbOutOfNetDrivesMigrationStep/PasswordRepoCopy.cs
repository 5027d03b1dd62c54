/*
 * Reads a stored WebDAV credential for one user name. The credential target is the user name
 * joined to the WebDAV URL with a dot. An ICredential is resolved from the global container with
 * that target as a named parameter. When it loads, the user name and secure password are returned
 * in a small holder object; otherwise the result is null.
 */
using Autofac;
using Common.IoC;
using Common.WebDav;
using System.Security;

namespace App.Core.Migrations.AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep
{
    public class PasswordRepoCopy : IPasswordRepoCopy
    {
        /// <summary>
        /// Immutable holder, so callers get the values without keeping the ICredential, which is
        /// disposed on return.
        /// </summary>
        public class CredentialCopy
        {
            public string User { get; }
            public SecureString? Password { get; }

            public CredentialCopy(string user, SecureString? password)
            {
                User = user;
                Password = password;
            }
        }

        private readonly string _webDavUrl;

        public PasswordRepoCopy(string webDavUrl)
        {
            _webDavUrl = webDavUrl;
        }

        public CredentialCopy GetWebDavCredential(string userName)
        {
            using ICredential credential = IoCContainer.Container.Resolve<ICredential>(new NamedParameter("target", BuildTarget(userName)));
            bool loaded = credential.Load();
            // A failed Load yields null rather than an empty CredentialCopy, so callers must
            // null-check.
            return loaded ? new CredentialCopy(credential.Username, credential.SecurePassword) : null;
        }

        private string BuildTarget(string user)
        {
            // For example, user "u1" and URL "host" give the target "u1.host".
            return user + "." + _webDavUrl;
        }
    }
}
