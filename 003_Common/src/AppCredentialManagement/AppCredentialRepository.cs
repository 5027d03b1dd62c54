/*
 * Reads, saves and deletes app credentials in the credential store. Each call maps between
 * IAppCredential and ICredential, runs one store operation and disposes the credential objects it
 * created.
 */
using System.Collections.Generic;
using System.Linq;
using Common.AppCredentialManagement.Adapter;

namespace Common.AppCredentialManagement
{
    public class AppCredentialRepository : IAppCredentialRepository
    {
        private readonly ICredentialSetFactory _credentialSetFactory;
        private readonly IAppCredentialMapper _appCredentialMapper;

        public AppCredentialRepository(ICredentialSetFactory credentialSetFactory, IAppCredentialMapper appCredentialMapper)
        {
            _credentialSetFactory = credentialSetFactory;
            _appCredentialMapper = appCredentialMapper;
        }

        public IReadOnlyList<IAppCredential> FindAll() => Find(_credentialSetFactory.Create());

        /// <summary>
        /// Uses the store's target filter, so the result may hold several entries or none.
        /// </summary>
        public IReadOnlyList<IAppCredential> FindByName(string name) => Find(_credentialSetFactory.Create(name));

        public bool Save(IAppCredential appCredential)
        {
            // Disposed after Save, which clears the mapped credential's password.
            using var credential = _appCredentialMapper.Map(appCredential);
            return credential.Save();
        }

        public bool Delete(IAppCredential appCredential)
        {
            using var credential = _appCredentialMapper.Map(appCredential);
            return credential.Delete();
        }

        private IReadOnlyList<IAppCredential> Find(ICredentialSet credentialSet)
        {
            using (credentialSet)
            {
                // ToList runs the mapping before the set is disposed; a lazy sequence would read
                // credentials whose passwords disposal has already cleared.
                return credentialSet.Load().Select(_appCredentialMapper.Map).ToList();
            }
        }
    }
}
