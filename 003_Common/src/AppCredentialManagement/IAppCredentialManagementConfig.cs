/*
 * Configuration for credential handling: entropy bytes for data protection and the credential
 * names for database password, salt and proxy.
 */
namespace Common.AppCredentialManagement
{
    public interface IAppCredentialManagementConfig
    {
        byte[] DataProtectionEntropy { get; }
        string UserDbPasswordCredentialName { get; }
        string UserDbSaltCredentialName { get; }
        string ProxyCredentialsName { get; }
    }
}
