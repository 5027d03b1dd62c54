/*
 * Wipes the data tied to corrupted credentials: first every user record, then the stored
 * credentials for the user database password, its salt and the proxy.
 */
using Common.AppCredentialManagement;
using Core.DB;

namespace App.Core.Services;

public class CorruptDataDeleter : ICorruptDataDeleter
{
    private readonly IAppCredentialRepository _appCredentialRepository;
    private readonly IAppCredentialManagementConfig _appCredentialManagementConfig;
    private readonly IUserRepository _userRepository;

    public CorruptDataDeleter(IAppCredentialRepository appCredentialRepository, IAppCredentialManagementConfig appCredentialManagementConfig, IUserRepository userRepository)
    {
        _appCredentialRepository = appCredentialRepository;
        _appCredentialManagementConfig = appCredentialManagementConfig;
        _userRepository = userRepository;
    }

    public void Delete()
    {
        _userRepository.DeleteAll();
        // For each name, only the first credential that FindByName returns is deleted.
        _appCredentialRepository.Delete(_appCredentialRepository.FindByName(_appCredentialManagementConfig.UserDbPasswordCredentialName)[0]);
        _appCredentialRepository.Delete(_appCredentialRepository.FindByName(_appCredentialManagementConfig.UserDbSaltCredentialName)[0]);
        _appCredentialRepository.Delete(_appCredentialRepository.FindByName(_appCredentialManagementConfig.ProxyCredentialsName)[0]);
    }
}
