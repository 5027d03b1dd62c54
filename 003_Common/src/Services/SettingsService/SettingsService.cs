/*
 * Keeps one in-memory Settings object behind a lock and exposes its fields as properties. Reads
 * and writes go to that object, and only Save or SetAndSaveSettings write it to the repository.
 * The object is filled lazily through the repository's load-or-create-defaults path, so the first
 * property access can write a default settings file.
 */
using Common.Services.SettingsRepository;

namespace Common.Services.SettingsService
{
    /// <summary>
    /// Holds the live settings. They are loaded on first use when Load was not called; missing or
    /// unreadable settings are replaced by stored defaults.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        private readonly ISettingsRepository _settingsRepository;
        private readonly object _lock = new object();
        private Settings _settings;

        public SettingsService(ISettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository;
        }

        private Settings Current
        {
            get
            {
                // Checking and loading under one lock means concurrent first readers trigger a
                // single load. C# locks are reentrant, so the nested Load call takes the same lock
                // without deadlock.
                lock (_lock)
                {
                    if (_settings == null)
                    {
                        Load();
                    }
                    return _settings;
                }
            }
        }

        public void Load()
        {
            lock (_lock)
            {
                // When nothing can be loaded, defaults are created and also saved by the
                // repository, so the next start reads them back.
                _settings = _settingsRepository.TryLoadSetting(out var settings) ? settings : _settingsRepository.CreateDefaultSettings();
            }
        }

        public void Save()
        {
            // Going through Current means Save before any other access first loads or creates the
            // settings, then writes them.
            _settingsRepository.Save(Current);
        }

        public void SetAndSaveSettings(Settings settings)
        {
            lock (_lock)
            {
                // A clone is stored, so later edits to the caller's object do not reach the live
                // settings. A shallow clone is enough because every field is a value type or a
                // string.
                _settings = settings.Clone();
            }
            Save();
        }

        /// <summary>
        /// Callers get a detached copy. Editing it has no effect until it is passed to
        /// SetAndSaveSettings.
        /// </summary>
        public Settings GetSettingsCopy() => Current.Clone();

        /// <summary>
        /// Each setter changes the live object only. Nothing is persisted until Save or
        /// SetAndSaveSettings.
        /// </summary>
        public int Culture { get => Current.Culture; set => Current.Culture = value; }
        public string AssemblyVersion { get => Current.AssemblyVersion; set => Current.AssemblyVersion = value; }
        public bool UseNoProxy { get => Current.UseNoProxy; set => Current.UseNoProxy = value; }
        public bool UseAutoProxy { get => Current.UseAutoProxy; set => Current.UseAutoProxy = value; }
        public bool UseManualProxy { get => Current.UseManualProxy; set => Current.UseManualProxy = value; }
        public bool UseProxyLogin { get => Current.UseProxyLogin; set => Current.UseProxyLogin = value; }
        public string ProxyServer { get => Current.ProxyServer; set => Current.ProxyServer = value; }
        public int ProxyPort { get => Current.ProxyPort; set => Current.ProxyPort = value; }
        public string LastKnownUser { get => Current.LastKnownUser; set => Current.LastKnownUser = value; }
        public bool UseShellExtensions { get => Current.UseShellExtensions; set => Current.UseShellExtensions = value; }
    }
}
