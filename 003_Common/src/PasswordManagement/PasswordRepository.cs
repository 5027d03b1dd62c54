/*
 * Reads, writes and deletes WebDAV credentials through ICredential and ICredentialSet objects
 * resolved from IoCContainer.Container, so that container must be set first. Each entry's target
 * is the user name joined by a dot to the configured WebDavUrl. Because of this, the set-based
 * methods reach every user's entry with a wildcard filter, and the per-user methods build the
 * exact target. Each resolved store object is disposed when its method ends.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Common.IoC;
using Common.Services;
using Common.WebDav;

namespace Common.PasswordManagement
{
    public class PasswordRepository : IPasswordRepository
    {
        private readonly IApiConfiguration _apiConfiguration;

        public PasswordRepository(IApiConfiguration apiConfiguration)
        {
            _apiConfiguration = apiConfiguration;
        }

        public List<Credential> GetAllWebDavCredentials()
        {
            // The set is loaded before it is read; with no matching entries the caller gets a new
            // empty list.
            using var credentialSet = IoCContainer.Container.Resolve<ICredentialSet>(new NamedParameter("target", BuildCredentialFilter()));
            credentialSet.Load();
            if (credentialSet.Any())
            {
                return credentialSet.Select(nc => new Credential(nc.Username, nc.SecurePassword)).ToList();
            }
            
            return new List<Credential>();
        }

        public void DeleteAllWebDavCredentials()
        {
            using var credentialSet = IoCContainer.Container.Resolve<ICredentialSet>(new NamedParameter("target", BuildCredentialFilter()));
            credentialSet.Load();
            foreach (var nativeCredential in credentialSet)
            {
                nativeCredential.Delete();
            }
        }

        public void StoreWebDavCredential(Credential credential)
        {
            using var cred = IoCContainer.Container.Resolve<ICredential>();
            // Target, not Username, is the key that GetWebDavCredential and DeleteWebDavCredential
            // later look up through BuildTarget.
            cred.Target = BuildTarget(credential.User);
            cred.Username = credential.User;
            cred.SecurePassword = credential.Password;
            cred.Type = CredentialType.Generic;
            cred.PersistenceType = PersistenceType.Enterprise;
            cred.Save();
        }
        
        public void DeleteWebDavCredential(string userName)
        {
            using var cred = IoCContainer.Container.Resolve<ICredential>(new NamedParameter("target", BuildTarget(userName)));
            cred.Delete();
        }

        public Credential GetWebDavCredential(string userName)
        {
            using var cred = IoCContainer.Container.Resolve<ICredential>(new NamedParameter("target", BuildTarget(userName)));
            // Returns null when Load reports no stored entry for this user.
            return cred.Load() ? new Credential(cred.Username, cred.SecurePassword) : null;
        }
        
        private string BuildTarget(string user)
        {
            // For example, user u1 with WebDavUrl X gives the target u1.X, which the filter *.X
            // built below matches.
            return $"{user}.{_apiConfiguration.WebDavUrl}";
        }

        private string BuildCredentialFilter()
        {
            return $"*.{_apiConfiguration.WebDavUrl}";
        }
    }
}
