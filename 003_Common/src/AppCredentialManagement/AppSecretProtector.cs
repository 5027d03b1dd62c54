/*
 * Protect and Unprotect pass the same entropy and the CurrentUser scope, so a round trip needs the
 * config to return an unchanged entropy. The entropy is read on each call rather than kept from
 * construction.
 */
using Common.Adapter;

namespace Common.AppCredentialManagement
{
    /// <summary>
    /// Protects secrets with DPAPI for the current Windows user and the configured entropy.
    /// </summary>
    public class AppSecretProtector : IAppSecretProtector
    {
        private readonly IProtectedData _protectedData;
        private readonly IAppCredentialManagementConfig _config;

        public AppSecretProtector(IProtectedData protectedData, IAppCredentialManagementConfig config)
        {
            _protectedData = protectedData;
            _config = config;
        }

        public byte[] Protect(byte[] secret) => _protectedData.Protect(secret, _config.DataProtectionEntropy, DataProtectionScope.CurrentUser);

        public byte[] Unprotect(byte[] protectedSecret) => _protectedData.Unprotect(protectedSecret, _config.DataProtectionEntropy, DataProtectionScope.CurrentUser);
    }
}
