using Common.Enumerations;

namespace Common.Services.SettingsService
{
    public class SettingsFactory : ISettingsFactory
    {
        private readonly IAppVersionService _appVersionService;

        public SettingsFactory(IAppVersionService appVersionService)
        {
            _appVersionService = appVersionService;
        }

        /// <summary>
        /// The running version, the system's language, the system proxy and the shell extensions
        /// on.
        /// </summary>
        public Settings GetDefaultSettings()
        {
            return new Settings
            {
                AssemblyVersion = _appVersionService.GetVersion(),
                Culture = (int)AvailableAppLanguages.System,
                UseAutoProxy = true,
                UseShellExtensions = true
            };
        }
    }
}
