using System;
using System.IO;
using App.Core.Services;
using Common.Adapter;
using Common.Logging;

namespace Pririnor.App.Migrations.Classes
{
    internal class After_1_0_0_0_SettingsRepository : ICommonSettingService
    {
        private readonly ILogger _logger;
        private readonly IFile _file;

        public After_1_0_0_0_SettingsRepository(ILogger logger, IFile file)
        {
            _logger = logger;
            _file = file;
        }

        private string GetSettingsFilePath()
        {
            var basePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The embedded backslash yields a nested path on Windows, for example
            // LocalAppData\PRIRINOR FenbeNix\settings.json.
            return Path.Combine(basePath, "PRIRINOR FenbeNix\\settings.json");
        }

        public string GetAssemblyVersion()
        {
            var settingsFilePath = GetSettingsFilePath();
            try
            {                
                if (_file.Exists(settingsFilePath))
                {
                    var settings = new After_1_0_0_0_Settings().Load(settingsFilePath);
                    return settings.AssemblyVersion;
                }
                else
                {
                    // An empty string stands for both a missing file and a failed read.
                    return string.Empty;
                }            
            }
            catch (Exception ex)
            {
                _logger.Warn($"Failed to get settings", ex);
                return string.Empty;
            }            
        }

        public void ReadAndUpdateVersionIfChanged(string version)
        {
            try
            {
                var settingsFilePath = GetSettingsFilePath();
                if (_file.Exists(settingsFilePath))
                {
                    var settings = new After_1_0_0_0_Settings().Load(settingsFilePath);
                    // The version is written whenever the file exists, without comparing it to the
                    // stored value; all other properties are kept as loaded.
                    settings.AssemblyVersion = version;
                    settings.Save(settings, settingsFilePath);
                }
            }
            catch (Exception ex)
            {
                _logger.Warn($"Failed to set settings", ex);
            }
        }
    }
}
