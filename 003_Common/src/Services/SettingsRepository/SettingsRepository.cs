/*
 * Reads and writes the app settings as JSON in a single file, through injected file, path and JSON
 * adapters. Load is strict and throws. TryLoadSetting wraps it for callers that fall back to
 * defaults, as SettingsService does. ReplaceVersion is a read-modify-write of the whole file.
 */
using System;
using Common.Adapter;
using Common.Logging;
using Common.Services.AppService;
using Common.Services.SettingsService;

namespace Common.Services.SettingsRepository
{
    /// <summary>
    /// Keeps the settings as settings.json in the app's repositories folder.
    /// </summary>
    public class SettingsRepository : ISettingsRepository
    {
        public const string SettingsFileName = "settings.json";

        private readonly ILogger _logger;
        private readonly IAppService _appService;
        private readonly IPath _path;
        private readonly ISettingsFactory _settingsFactory;

        /// <summary>
        /// Protected, so derived repositories reach the same file and JSON adapters.
        /// </summary>
        protected IFile File { get; }
        protected IJsonConvert JSONConvert { get; }

        public SettingsRepository(ILogger logger, IFile file, IAppService appService, IPath path, ISettingsFactory settingsFactory, IJsonConvert jsonConvert)
        {
            _logger = logger;
            File = file;
            _appService = appService;
            _path = path;
            _settingsFactory = settingsFactory;
            JSONConvert = jsonConvert;
        }

        protected string GetSettingsFilePath() => _path.Combine(_appService.LocalApplicationDataRepositoriesFolderPath, SettingsFileName);

        /// <summary>
        /// Throws when the file is missing or unreadable.
        /// </summary>
        public Settings Load()
        {
            // When the deserializer returns null, for example for the JSON text null, the file is
            // rejected, so Load never returns null.
            return JSONConvert.DeserializeObject<Settings>(File.ReadAllText(GetSettingsFilePath()))
                   ?? throw new InvalidOperationException("The settings file is empty.");
        }

        public void Save(Settings settings)
        {
            File.WriteAllText(GetSettingsFilePath(), JSONConvert.SerializeObject(settings));
        }

        public void ReplaceVersion(string toVersion)
        {
            // Load throws when the file is missing, so this needs settings that were saved before.
            // All other fields are written back unchanged.
            var settings = Load();
            settings.AssemblyVersion = toVersion;
            Save(settings);
        }

        public bool TryLoadSetting(out Settings settings)
        {
            settings = null;
            // A missing file is the normal first-run case: it returns false without logging. Only
            // a file that exists but cannot be read or parsed produces a warning.
            if (!File.Exists(GetSettingsFilePath()))
            {
                return false;
            }

            try
            {
                settings = Load();
                return true;
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to load settings", e);
                settings = null;
                return false;
            }
        }

        /// <summary>
        /// Stores the defaults and returns them.
        /// </summary>
        public Settings CreateDefaultSettings()
        {
            // Saving right away means the next TryLoadSetting finds a file instead of creating
            // defaults again.
            var settings = _settingsFactory.GetDefaultSettings();
            Save(settings);
            return settings;
        }
    }
}
