using System.Text;
using Common.Services.AppService;

namespace Common.AppCredentialManagement
{
    /// <summary>
    /// Credential names are prefixed with the app name, so each brand keeps its own secrets.
    /// </summary>
    public class AppCredentialManagementConfig : IAppCredentialManagementConfig
    {
        private readonly IAppService _appService;

        public AppCredentialManagementConfig(IAppService appService)
        {
            _appService = appService;
        }

        public byte[] DataProtectionEntropy => Encoding.UTF8.GetBytes(_appService.AppName + ".AppCredentials");
        public string UserDbPasswordCredentialName => _appService.AppName + ".UserDbPassword";
        public string UserDbSaltCredentialName => _appService.AppName + ".UserDbSalt";
        public string ProxyCredentialsName => _appService.AppName + ".ProxyCredentials";
    }
}
