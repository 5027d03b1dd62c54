using System.Globalization;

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
        /// The running version, the system's UI culture, the system proxy and the shell extensions
        /// on.
        /// </summary>
        public Settings GetDefaultSettings()
        {
            return new Settings
            {
                AssemblyVersion = _appVersionService.GetVersion(),
                Culture = CultureInfo.CurrentUICulture.LCID,
                UseAutoProxy = true,
                UseShellExtensions = true
            };
        }
    }
}
