/*
 * Keeps the app's secrets in the credential repository. Each stored secret passes through Protect
 * and then Encode before saving, and back through Decode after reading, followed by Unprotect for
 * the proxy password. The user database password and salt are created on the first read of their
 * property, under a lock, and every later read returns the stored value.
 */
using System.Linq;
using System.Text;

namespace Common.AppCredentialManagement
{
    /// <summary>
    /// The user database password and salt are generated on first use and stored protected and
    /// encoded; the properties return them still protected. The proxy password is stored the
    /// same way.
    /// </summary>
    public class AppCredentials : IAppCredentials
    {
        private readonly IAppCredentialRepository _repository;
        private readonly IAppCredentialFactory _appCredentialFactory;
        private readonly IAppCredentialManagementConfig _config;
        private readonly IAppSecretGenerator _secretGenerator;
        private readonly IAppSecretEncoder _secretEncoder;
        private readonly IAppSecretProtector _secretProtector;
        /// <summary>
        /// Guards the find-then-create sequence so that two threads using this instance cannot each
        /// generate and store a different secret.
        /// </summary>
        private readonly object _lock = new object();

        public AppCredentials(IAppCredentialRepository repository, IAppCredentialFactory appCredentialFactory,
            IAppCredentialManagementConfig config, IAppSecretGenerator secretGenerator, IAppSecretEncoder secretEncoder,
            IAppSecretProtector secretProtector)
        {
            _repository = repository;
            _appCredentialFactory = appCredentialFactory;
            _config = config;
            _secretGenerator = secretGenerator;
            _secretEncoder = secretEncoder;
            _secretProtector = secretProtector;
        }

        public byte[] UserDbPassword => GetOrCreateSecret(_config.UserDbPasswordCredentialName);

        public byte[] UserDbSalt => GetOrCreateSecret(_config.UserDbSaltCredentialName);

        /// <summary>
        /// Returns an empty string when no proxy credential is stored.
        /// </summary>
        public string GetProxyUsername() => FindProxyCredential()?.Username ?? string.Empty;

        public string GetProxyPassword()
        {
            var credential = FindProxyCredential();
            // A missing credential or an empty secret yields an empty password without calling the
            // protector.
            if (string.IsNullOrEmpty(credential?.EncodedSecret))
            {
                return string.Empty;
            }

            return Encoding.UTF8.GetString(_secretProtector.Unprotect(_secretEncoder.Decode(credential.EncodedSecret)));
        }

        public void SetProxyCredentials(string proxyUsername, string proxyPassword)
        {
            // A null password is stored as the protected form of an empty string.
            var protectedPassword = _secretProtector.Protect(Encoding.UTF8.GetBytes(proxyPassword ?? string.Empty));
            _repository.Save(_appCredentialFactory.Create(_config.ProxyCredentialsName, proxyUsername ?? string.Empty,
                _secretEncoder.Encode(protectedPassword)));
        }

        private IAppCredential FindProxyCredential() => _repository.FindByName(_config.ProxyCredentialsName).FirstOrDefault();

        private byte[] GetOrCreateSecret(string name)
        {
            lock (_lock)
            {
                var stored = _repository.FindByName(name).FirstOrDefault();
                if (stored != null)
                {
                    // Decoded only; the bytes stay protected, the same form that is returned after
                    // creation below.
                    return _secretEncoder.Decode(stored.EncodedSecret);
                }

                var protectedSecret = _secretProtector.Protect(_secretGenerator.NewAppSecret());
                // A secret that was not stored would leave the data encrypted with it unreadable.
                if (!_repository.Save(_appCredentialFactory.Create(name, name, _secretEncoder.Encode(protectedSecret))))
                {
                    throw new System.InvalidOperationException($"The credential {name} could not be stored.");
                }
                // The just-saved secret is returned in its protected form, matching what a later
                // read decodes from the store.
                return protectedSecret;
            }
        }
    }
}
