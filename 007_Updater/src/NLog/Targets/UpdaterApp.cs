/*
 * Provides three groups of code: a compressor that writes one file into a new zip archive, a
 * family of time sources behind a static, swappable TimeSource.Current, and the updater app's
 * services. The cached time sources reuse their last reading until Environment.TickCount changes.
 * In the updater, AppController.Run calls BootStrapper.BootStrap before the update controller
 * runs, and it turns any exception into a fatal exit. AppConfigHandler asks ArgumentHandler for
 * the "-lang" value and checks it before using it. CustomResourceManager chooses its UI strings by
 * the current UI culture and falls back to en-US.
 */
namespace NLog.Targets
{
    using System.IO;
    using System.IO.Compression;

    /// <summary>
    /// Packs exactly one source file into a new zip archive, with one entry per call.
    /// </summary>
    internal class ZipArchiveFileCompressor : IFileCompressor
    {
        public void CompressFile(string fileName, string archiveFileName)
        {
            // FileMode.Create overwrites an archive that already exists. The source is opened with
            // FileShare.ReadWrite, so other handles can keep writing to it while it is read. The
            // using blocks dispose in reverse order, so the archive is completed before its
            // underlying file stream closes.
            using (var sourceFileInputStream = new FileStream(archiveFileName, FileMode.Create))
            using (var zipArchive = new ZipArchive(sourceFileInputStream, ZipArchiveMode.Create))
            using (var sourceFileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The entry takes only the file name, without its directory; for example
                // "C:\logs\app.log" is stored as "app.log".
                var entry = zipArchive.CreateEntry(Path.GetFileName(fileName));
                // The entry stream has to be disposed before the archive is, so that the copied
                // data is written into the entry.
                using (var targetEntryStream = entry.Open())
                {
                    // Copies from the source's current position, which is the start for a freshly
                    // opened stream, until end of file.
                    sourceFileStream.CopyTo(targetEntryStream);
                }
            }
        }
    }
}
namespace NLog.Time
{
    using System;
    using System.Reflection;
    using Config;

    /// <summary>
    /// Source of time for NLog internal purpose
    /// </summary>
    [NLogConfigurationItem]
    public abstract class TimeSource
    {
        /// <summary>
        /// FastLocalTimeSource is the default until something assigns Current.
        /// </summary>
        private static TimeSource currentSource = new FastLocalTimeSource();

        /// <summary>
        /// Gets the DateTime.UtcNow time appropriate for this time source
        /// </summary>
        public abstract DateTime Time { get; }

        /// <summary>
        /// Converts system time to the time appropriate for this time source
        /// </summary>
        public abstract DateTime FromSystemTime(DateTime systemTime);

        /// <summary>
        /// Gets or sets the current time source
        /// </summary>
        public static TimeSource Current
        {
            get => currentSource;
            // Replaces the process-wide source, and every later read of Current returns the new
            // instance.
            set => currentSource = value;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Uses the name given in the subclass's [TimeSource] attribute; for example
            // FastUtcTimeSource gives "FastUTC (time source)".
            var att = (TimeSourceAttribute)Attribute.GetCustomAttribute(GetType(), typeof(TimeSourceAttribute));
            if (att != null)
            {
                return att.Name + " (time source)";
            }

            // A subclass without the attribute is shown by its bare type name.
            return GetType().Name;
        }
    }
}
namespace NLog.Time
{
    using System;

    /// <summary>
    /// Local time source with no caching.
    /// </summary>
    [TimeSource("AccurateLocal")]
    public class AccurateLocalTimeSource : TimeSource
    {
        /// <inheritdoc/>
        public override DateTime Time => DateTime.Now;

        /// <inheritdoc/>
        public override DateTime FromSystemTime(DateTime systemTime)
        {
            // ToLocalTime returns a Local-kind value unchanged and treats an Unspecified-kind
            // value as UTC before converting it.
            return systemTime.ToLocalTime();
        }
    }
}
namespace NLog.Time
{
    using System;

    /// <summary>
    /// Universal time source with no caching.
    /// </summary>
    [TimeSource("AccurateUTC")]
    public class AccurateUtcTimeSource : TimeSource
    {
        /// <inheritdoc/>
        public override DateTime Time => DateTime.UtcNow;

        /// <inheritdoc/>
        public override DateTime FromSystemTime(DateTime systemTime)
        {
            // ToUniversalTime returns a Utc-kind value unchanged and treats an Unspecified-kind
            // value as local time before converting it.
            return systemTime.ToUniversalTime();
        }
    }
}
namespace NLog.Time
{
    using System;

    /// <summary>
    /// Base class for optimized local or utc time sources.
    /// </summary>
    public abstract class CachedTimeSource : TimeSource
    {
        /// <summary>
        /// Holds the Environment.TickCount value of the last fresh read; -1 makes the first call
        /// fetch a fresh time.
        /// </summary>
        private int lastTicks = -1;
        /// <summary>
        /// The time returned for lastTicks; reads within the same tick return this value.
        /// </summary>
        private DateTime lastTime = DateTime.MinValue;

        /// <summary>
        /// Gets the current value of the DateTime.UtcNow time appropriate for this time source.
        /// </summary>
        protected abstract DateTime FreshTime { get; }

        /// <inheritdoc/>
        public override DateTime Time
        {
            get
            {
                // TickCount is an int millisecond counter that advances in coarse steps, so many
                // calls in a row can see the same value.
                var ticks = Environment.TickCount;
                // If the tick has not changed, the cached time is returned without querying the
                // clock again. Times within one tick interval therefore come out identical.
                if (ticks == lastTicks)
                {
                    return lastTime;
                }

                // The fresh time is read before both fields are updated, so the cache always pairs
                // a tick with the time read at that tick.
                var freshTime = FreshTime;
                lastTicks = ticks;
                lastTime = freshTime;
                return freshTime;
            }
        }
    }
}
namespace NLog.Time
{
    using System;

    /// <summary>
    /// Fast local time source which caches the value returned from DateTime.Now.
    /// </summary>
    [TimeSource("FastLocal")]
    public class FastLocalTimeSource : CachedTimeSource
    {
        /// <inheritdoc/>
        protected override DateTime FreshTime => DateTime.Now;

        /// <inheritdoc/>
        public override DateTime FromSystemTime(DateTime systemTime)
        {
            // Applies the same local conversion that AccurateLocalTimeSource uses, so both local
            // sources agree on converted times.
            return systemTime.ToLocalTime();
        }
    }
}
namespace NLog.Time
{
    using System;

    /// <summary>
    /// Fast UTC time source which caches the value returned from DateTime.UtcNow.
    /// </summary>
    [TimeSource("FastUTC")]
    public class FastUtcTimeSource : CachedTimeSource
    {
        /// <inheritdoc/>
        protected override DateTime FreshTime => DateTime.UtcNow;

        /// <inheritdoc/>
        public override DateTime FromSystemTime(DateTime systemTime)
        {
            // Applies the same UTC conversion that AccurateUtcTimeSource uses.
            return systemTime.ToUniversalTime();
        }
    }
}
namespace NLog.Time
{
    using System;
    using Config;

    /// <summary>
    /// Marks class as a time source and assigns a name to it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TimeSourceAttribute : NameBaseAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSourceAttribute" /> class.
        /// </summary>
        /// <param name="name">Name of the time source.</param>
        public TimeSourceAttribute(string name)
            : base(name)
        {
        }
    }
}
namespace Updater.App.Services
{
    using System;
    using System.Text.RegularExpressions;
    using Models;
    using global::Updater.App.Enumerations;
    using global::Updater.Common.Logging;
    using global::Updater.Common.Services;

    /// <summary>
    /// Builds the app config from the version handler and the command line, and checks the version
    /// strings in a config.
    /// </summary>
    public class AppConfigHandler : IAppConfigHandler
    {
        private readonly IArgumentHandler _argumentHandler;

        private readonly ILogger _logger;

        private readonly IUpdaterSettings _updaterSettings;

        private readonly IVersionHandler _versionHandler;

        // this is more a "evolutionary" regex without semantic: e.g. version like '375.4354.4.89' would have worked as well...
        private static readonly Regex VersionRegex = new Regex(@"^\d+\.\d+\.\d+\.\d+$");

        /// <summary>
        /// Accepts only two lower-case letters, a hyphen and two upper-case letters; "de-DE"
        /// passes, while "de", "DE-de" and "de-de" fail.
        /// </summary>
        private static readonly Regex LanguageRegex = new Regex(@"^[a-z]{2}-[A-Z]{2}$");

        public AppConfigHandler(
            IArgumentHandler argumentHandler,
            ILogger logger,
            IUpdaterSettings updaterSettings,
            IVersionHandler versionHandler)
        {
            _argumentHandler = argumentHandler;
            _logger = logger;
            _updaterSettings = updaterSettings;
            _versionHandler = versionHandler;
        }

        public bool IsAppConfigValid(AppConfig appConfig)
        {
            // A null config or any null version string makes the config invalid before any regex
            // runs. Language and DisplayUpdatePreNotification are never checked.
            if (appConfig?.Version == null || appConfig.UpdaterVersion == null || appConfig.MaintenanceServiceVersion == null)
            {
                return false;
            }

            Match appVersionMatch = VersionRegex.Match(appConfig.Version);
            Match updaterVersionMatch = VersionRegex.Match(appConfig.UpdaterVersion);
            Match maintenanceServiceVersionMatch = VersionRegex.Match(appConfig.MaintenanceServiceVersion);

            // All three matches must succeed; a single bad version makes the whole config invalid.
            return appVersionMatch.Success && updaterVersionMatch.Success && maintenanceServiceVersionMatch.Success;
        }

        public AppConfig LoadAppConfig()
        {
            // The version strings come from ToString on the version handler's results.
            // DisplayUpdatePreNotification is always true here, and the language goes through the
            // "-lang" check.
            var appConfig = new AppConfig
            {
                Version = _versionHandler.GetCurrentClientVersion().ToString(),
                UpdaterVersion = _versionHandler.GetCurrentUpdaterVersion().ToString(),
                MaintenanceServiceVersion = _versionHandler.GetCurrentMaintenanceServiceVersion().ToString(),
                DisplayUpdatePreNotification = true,
                Language = this.GetAppLanguage()
            };

            _logger.Info(
                "AppConfigHandler-LoadAppConfig: App config: Version is {0} - DisplayUpdatePreNotification is {1} - Language is {2}",
                appConfig.Version,
                appConfig.DisplayUpdatePreNotification,
                appConfig.Language);

            return appConfig;
        }

        private string GetAppLanguage()
        {
            // ArgumentHandler returns default(string), which is null, when "-lang" was not passed.
            var language = _argumentHandler.GetCommandLineArgument<string>(UpdaterArguments.Language);

            if (language == null)
            {
                return _updaterSettings.AppFallbackLanguage;
            }

            // A value that fails the pattern is dropped in favour of the configured fallback;
            // "-lang de" gives the fallback, and "-lang fr-FR" gives "fr-FR".
            return LanguageRegex.Match(language).Success ? language : _updaterSettings.AppFallbackLanguage;
        }
    }
}
namespace Updater.App.Services
{
    using Models;
    using global::Updater.Common.Services;

    /// <summary>
    /// Returns a fixed config and accepts every config, regardless of command line arguments or
    /// version patterns.
    /// </summary>
    public class DebugAppConfigHandler : IAppConfigHandler
    {
        private readonly IVersionHandler _versionHandler;

        public DebugAppConfigHandler(IVersionHandler versionHandler)
        {
            _versionHandler = versionHandler;
        }

        public AppConfig LoadAppConfig()
        {
            // Version and Language are constants here; only the updater version comes from the
            // version handler.
            return new AppConfig
            {
                Version = "6.0.0.0",
                UpdaterVersion = _versionHandler.GetCurrentUpdaterVersion().ToString(),
                MaintenanceServiceVersion = _versionHandler.GetCurrentUpdaterVersion().ToString(),
                DisplayUpdatePreNotification = true,
                Language = "en-EN",
            };
        }

        /// <summary>
        /// Always true, even for a null config.
        /// </summary>
        public bool IsAppConfigValid(AppConfig appConfig)
        {
            return true;
        }
    }
}
namespace Updater.App.Services
{
    using System;
    using global::Updater.Common.Interfaces;
    using global::Updater.Common.Logging;

    /// <summary>
    /// Runs the updater process from start-up to exit.
    /// </summary>
    public class AppController : IAppController
    {
        private readonly IBootStrapper _bootStrapper;

        private readonly ILifeCycleController _lifeCycleController;

        private readonly ILogger _logger;

        private readonly IUpdateController _updateController;

        public AppController(
            IBootStrapper bootStrapper,
            ILifeCycleController lifeCycleController,
            ILogger logger,
            IUpdateController updateController)
        {
            _bootStrapper = bootStrapper;
            _lifeCycleController = lifeCycleController;
            _logger = logger;
            _updateController = updateController;
        }

        public void Run()
        {
            // Bootstrapping runs outside the try block, so an exception from it is not logged or
            // handled here.
            _bootStrapper.BootStrap();

            try
            {
                // Execute is not meant to return normally. If it does, the throw that follows
                // sends that case into the same fatal-error path as an exception.
                _updateController.Execute();
                throw new Exception("updater did not exit as expected");
            }
            catch (Exception exception)
            {
                // Every exception from Execute, including the one thrown just above, is logged as
                // fatal and then handed to the life cycle controller.
                _logger.Fatal("fatal error in updateController", exception);
                _lifeCycleController.ExitDueToFatalError(exception);
            }
        }
    }
}
namespace Updater.App.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Updater.App.Enumerations;
    using global::Updater.Common.Adapter;

    /// <summary>
    /// Reads typed values from command line flags of the form "-flag value".
    /// </summary>
    public class ArgumentHandler : IArgumentHandler
    {
        private readonly IConvert _convert;

        private readonly IEnvironment _environment;

        /// <summary>
        /// Maps the flag text to its enum value; matching is exact and case-sensitive, so "-Lang"
        /// is not found.
        /// </summary>
        private readonly Dictionary<string, UpdaterArguments> _enumMap = new Dictionary<string, UpdaterArguments>
        {
            { "-silent", UpdaterArguments.Silent },
            { "-lang", UpdaterArguments.Language }
        };

        public ArgumentHandler(IConvert convert, IEnvironment environment)
        {
            _convert = convert;
            _environment = environment;
        }

        public T GetCommandLineArgument<T>(UpdaterArguments argument) where T : IConvertible
        {
            // The arguments are read again on every call; nothing is cached between calls.
            var commandLineArguments = this._environment.GetCommandLineArgs().ToList();

            // remove the first element. The path of the updater is always the first command line elemment of our updater
            commandLineArguments.RemoveAt(0);

            // The remaining items are paired by position: every even index is a flag and the next
            // item is its value. For example, "updater.exe -lang de-DE -silent true" becomes
            // {Language:"de-DE", Silent:"true"}. A flag missing from _enumMap makes the indexer
            // throw KeyNotFoundException, and a repeated flag makes ToDictionary throw
            // ArgumentException.
            var args = commandLineArguments.ToArray();

            // find all even indices (since we expect the arguments in the form of -x y)
            var dictionary = Enumerable.Range(0, args.Length)
                .Where(i => i % 2 == 0)
                .ToDictionary(i => this._enumMap[args.ElementAt(i)], i => args.ElementAt(i + 1));

            // An absent flag gives default(T): null for string and false for bool.
            if (!dictionary.ContainsKey(argument))
            {
                return default(T);
            }

            // The raw string is converted through _convert to T; for example "true" requested as
            // bool gives true.
            return (T)this._convert.ChangeType(dictionary[argument], typeof(T));
        }
    }
}
namespace Updater.App.Services
{
    using System;
    using System.Net;
    using System.Reflection;
    using global::Updater.App.Adapter;
    using global::Updater.Common.Adapter;
    using global::Updater.Common.Interfaces;

    /// <summary>
    /// Prepares UI defaults and network security settings before the update controller runs.
    /// </summary>
    public class BootStrapper : IBootStrapper
    {
        #region fields

        private readonly IApplication _application;

        private readonly IServicePointManager _servicePointManager;

        #endregion

        #region constructors and destructors

        public BootStrapper(IApplication application, IServicePointManager servicePointManager)
        {
            this._application = application;
            this._servicePointManager = servicePointManager;
        }

        #endregion

        #region methods

        public void BootStrap()
        {
            // Application setup comes first, and the TLS protocol is set afterwards.
            this.InitalizeApplication();
            this.SetSecurityFlags();
        }

        private void InitalizeApplication()
        {
            // Both calls are made before Run creates any window, because visual styles and the
            // text rendering default apply to windows created afterwards.
            _application.EnableVisualStyles();
            _application.SetCompatibleTextRenderingDefault(false);
        }

        private void SetSecurityFlags()
        {
            // Assigns Tls12 as the only value instead of adding it to the existing flags, so
            // connections after this use TLS 1.2.
            _servicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        #endregion
    }
}
namespace Updater.App.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using global::Updater.App.Adapter.CurrentThread;

    /// <summary>
    /// A fixed key and text pair; both are set once, in the constructor.
    /// </summary>
    public class CustomResource : ICustomResource
    {
        public string Key { get; }

        public string Value { get; }

        public CustomResource(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }
    }

    /// <summary>
    /// Supplies localized UI texts, keyed first by culture name and then by resource key.
    /// </summary>
    public class CustomResourceManager : ICustomResourceManager
    {
        /// <summary>
        /// Culture name to its list of texts; each culture here defines the same eight keys.
        /// </summary>
        private readonly Dictionary<string, List<ICustomResource>> _resources;

        private readonly ICurrentThread _currentThread;

        /// <summary>
        /// Used both as the key of the English list and as the fallback for any culture that has no
        /// list.
        /// </summary>
        private const string DefaultCulture = "en-US";

        public CustomResourceManager(ICurrentThread currentThread, IWlpUrlResource wlpUrlResource)
        {
            this._currentThread = currentThread;

            // The FAQ URL of each culture is read from wlpUrlResource here, once, when the manager
            // is constructed.
            this._resources = new Dictionary<string, List<ICustomResource>>
            {
                {
                    "de-DE", new List<ICustomResource>
                    {
                        new CustomResource("accept_button_text", "Installieren"),
                        new CustomResource("reject_button_text", "Abbrechen"),
                        new CustomResource("silent_updates_checkbox_text", "Automatische Updates erhalten"),
                        new CustomResource("notify_error_mandatoryupdate_text", "Sicherheitsrelevantes Update konnte nicht installiert werden. Für weitere Informationen in unserem Hilfeportal klicken Sie bitte den FAQ-Button."),
                        new CustomResource("notify_error_mandatoryupdate_title", "Update fehlgeschlagen"),
                        new CustomResource("notify_error_mandatoryupdate_ok_button_text", "OK"),
                        new CustomResource("notify_error_mandatoryupdate_faq_button_text", "FAQ"),
                        new CustomResource("notify_error_mandatoryupdate_faq_url", wlpUrlResource.NotifyErrorMandatoryUpdateFaqRrl["de-DE"])
                    }
                }, {
                    DefaultCulture, new List<ICustomResource>
                    {
                        new CustomResource("accept_button_text", "Install"),
                        new CustomResource("reject_button_text", "Cancel"),
                        new CustomResource("silent_updates_checkbox_text", "Silent updates"),
                        new CustomResource("notify_error_mandatoryupdate_text", "Failed to install update. Find additional information in our help section by clicking the button below."),
                        new CustomResource("notify_error_mandatoryupdate_title", "Update failure"),
                        new CustomResource("notify_error_mandatoryupdate_ok_button_text", "OK"),
                        new CustomResource("notify_error_mandatoryupdate_faq_button_text", "FAQ"),
                        new CustomResource("notify_error_mandatoryupdate_faq_url", wlpUrlResource.NotifyErrorMandatoryUpdateFaqRrl[DefaultCulture])
                    }
                }, {
                    "es-ES", new List<ICustomResource>
                    {
                        new CustomResource("accept_button_text", "Instalar"),
                        new CustomResource("reject_button_text", "Cancelar"),
                        new CustomResource("silent_updates_checkbox_text", "Recibir actualizaciones automáticas"),
                        new CustomResource("notify_error_mandatoryupdate_text", "Actualización relacionada con la seguridad no se pudo instalar. Para obtener más información, por favor haga clic en el botón FAQ."),
                        new CustomResource("notify_error_mandatoryupdate_title", "Error en la actualización"),
                        new CustomResource("notify_error_mandatoryupdate_ok_button_text", "OK"),
                        new CustomResource("notify_error_mandatoryupdate_faq_button_text", "FAQ"),
                        new CustomResource("notify_error_mandatoryupdate_faq_url", wlpUrlResource.NotifyErrorMandatoryUpdateFaqRrl["es-ES"])
                    }
                }, {
                    "fr-FR", new List<ICustomResource>
                    {
                        new CustomResource("accept_button_text", "Installer"),
                        new CustomResource("reject_button_text", "Annuler"),
                        new CustomResource("silent_updates_checkbox_text", "Obtenir automatiquement les mises á jour"),
                        new CustomResource("notify_error_mandatoryupdate_text", "Impossible d'installer la mise à jour. Pour plus d'informations, veuillez cliquer sur le bouton FAQ."),
                        new CustomResource("notify_error_mandatoryupdate_title", "Mise à jour a échoué"),
                        new CustomResource("notify_error_mandatoryupdate_ok_button_text", "OK"),
                        new CustomResource("notify_error_mandatoryupdate_faq_button_text", "FAQ"),
                        new CustomResource("notify_error_mandatoryupdate_faq_url", wlpUrlResource.NotifyErrorMandatoryUpdateFaqRrl["fr-FR"])
                    }
                }, {
                    "nl-NL", new List<ICustomResource>
                    {
                        new CustomResource("accept_button_text", "Installeren"),
                        new CustomResource("reject_button_text", "Afbreken"),
                        new CustomResource("silent_updates_checkbox_text", "Ontvangen automatische updates"),
                        new CustomResource("notify_error_mandatoryupdate_text", "De update kon niet worden geïnstalleerd. Voor meer informatie in onze hulpportal, klik op de FAQ-knop."),
                        new CustomResource("notify_error_mandatoryupdate_title", "Update is mislukt"),
                        new CustomResource("notify_error_mandatoryupdate_ok_button_text", "OK"),
                        new CustomResource("notify_error_mandatoryupdate_faq_button_text", "FAQ"),
                        new CustomResource("notify_error_mandatoryupdate_faq_url", wlpUrlResource.NotifyErrorMandatoryUpdateFaqRrl["nl-NL"])
                    }
                }, {
                    "pt-BR", new List<ICustomResource>
                    {
                        new CustomResource("accept_button_text", "Instalar"),
                        new CustomResource("reject_button_text", "Cancelar"),
                        new CustomResource("silent_updates_checkbox_text", "Receber atualizações automáticas"),
                        new CustomResource("notify_error_mandatoryupdate_text", "Atualização relacionadas à segurança não pôde ser instalado. Para maiores informações, por favor clique no botão FAQ."),
                        new CustomResource("notify_error_mandatoryupdate_title", "Atualização falhou"),
                        new CustomResource("notify_error_mandatoryupdate_ok_button_text", "OK"),
                        new CustomResource("notify_error_mandatoryupdate_faq_button_text", "FAQ"),
                        new CustomResource("notify_error_mandatoryupdate_faq_url", wlpUrlResource.NotifyErrorMandatoryUpdateFaqRrl["pt-BR"])
                    }
                }, {
                    "tr-TR", new List<ICustomResource>
                    {
                        new CustomResource("accept_button_text", "Kurmak"),
                        new CustomResource("reject_button_text", "Iptal etmek"),
                        new CustomResource("silent_updates_checkbox_text", "Otomatik güncellemeleri almak"),
                        new CustomResource("notify_error_mandatoryupdate_text", "Güvenlikle ilgili güncelleştirme yüklü edilemedi. Daha fazla bilgi için, lütfen SSS düğmesine tıklayın."),
                        new CustomResource("notify_error_mandatoryupdate_title", "Güncelleme başarısız oldu"),
                        new CustomResource("notify_error_mandatoryupdate_ok_button_text", "OK"),
                        new CustomResource("notify_error_mandatoryupdate_faq_button_text", "FAQ"),
                        new CustomResource("notify_error_mandatoryupdate_faq_url", wlpUrlResource.NotifyErrorMandatoryUpdateFaqRrl["tr-TR"])
                    }
                }, {
                    "sv-SE", new List<ICustomResource>
                    {
                        new CustomResource("accept_button_text", "Installera"),
                        new CustomResource("reject_button_text", "Avbryt"),
                        new CustomResource("silent_updates_checkbox_text", "Få automatiska uppdateringar"),
                        new CustomResource("notify_error_mandatoryupdate_text", "Säkerhetsrelevant uppdatering kunde inte installeras. Klicka på FAQ-knappen för mer information i vår hjälpportal."),
                        new CustomResource("notify_error_mandatoryupdate_title", "Uppdatering misslyckades"),
                        new CustomResource("notify_error_mandatoryupdate_ok_button_text", "OK"),
                        new CustomResource("notify_error_mandatoryupdate_faq_button_text", "FAQ"),
                        new CustomResource("notify_error_mandatoryupdate_faq_url", wlpUrlResource.NotifyErrorMandatoryUpdateFaqRrl["sv-SE"])
                    }
                }
            };
        }

        public string GetValue(string key)
        {
            // The lookup uses the string form of the current UI culture at the time of each call,
            // so a culture change later in the run affects later calls.
            string currentCulture = this._currentThread.CurrentUICulture.ToString();

            List<ICustomResource> resources;
            // Only exact culture names match; for example "de-AT" has no list and falls back to
            // en-US rather than to de-DE.
            if (!this._resources.TryGetValue(currentCulture, out resources))
            {
                resources = this._resources[DefaultCulture];
            }

            // Search is linear, and the first entry with an exactly matching, case-sensitive key
            // wins.
            ICustomResource result = resources.FirstOrDefault(res => res.Key == key);

            if (result != null)
            {
                return result.Value;
            }

            // An unknown key is returned as the text itself; for example GetValue("missing_key")
            // returns "missing_key".
            return key;
        }
    }
}
