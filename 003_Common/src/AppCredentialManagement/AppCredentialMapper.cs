/*
 * Converts in both directions between store credentials and app credentials, building each result
 * through the injected factories; no values are checked or transformed.
 */
using Common.AppCredentialManagement.Adapter;

namespace Common.AppCredentialManagement
{
    /// <summary>
    /// The credential's target is the app credential's name and its password the encoded secret.
    /// </summary>
    public class AppCredentialMapper : IAppCredentialMapper
    {
        private readonly IAppCredentialFactory _appCredentialFactory;
        private readonly ICredentialFactory _credentialFactory;

        public AppCredentialMapper(IAppCredentialFactory appCredentialFactory, ICredentialFactory credentialFactory)
        {
            _appCredentialFactory = appCredentialFactory;
            _credentialFactory = credentialFactory;
        }

        public IAppCredential Map(ICredential credential) =>
            _appCredentialFactory.Create(credential.Target, credential.Username, credential.Password);

        /// <summary>
        /// Type and persistence are fixed to Generic and LocalComputer, since IAppCredential
        /// carries neither; a credential read back through Map keeps only target, username and
        /// password.
        /// </summary>
        public ICredential Map(IAppCredential appCredential) =>
            _credentialFactory.Create(appCredential.Name, appCredential.Username, appCredential.EncodedSecret,
                CredentialType.Generic, PersistenceType.LocalComputer);
    }
}
