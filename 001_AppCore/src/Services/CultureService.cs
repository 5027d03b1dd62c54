/*
 * Resolves the UI culture from settings and applies it. A concrete language setting maps through
 * the language service, while System maps the current UI culture's language part to a fixed
 * regional code. Anything unsupported falls back to the service's default code. ApplyCultureInfo
 * then sets that culture for the current thread and as the default for new threads.
 */
using Common.Enumerations;
using Common.Services.SettingsService;
using System.Globalization;
using System.Threading;

namespace App.Core.Services;

public class CultureService : ICultureService
{
    private readonly ISettingsService _settingsService;
    private readonly IAppLanguagesService _appLanguagesService;

    public CultureService(ISettingsService settingsService, IAppLanguagesService appLanguagesService)
    {
        _settingsService = settingsService;
        _appLanguagesService = appLanguagesService;
    }

    public CultureInfo GetCultureInfo()
    {
        var actualCulture = (AvailableAppLanguages)_settingsService.Culture;
        var culture = GetCulture(actualCulture);

        // This catches both unsupported settings and machine languages without a mapping.
        if (!_appLanguagesService.IsSupportedLanguage(culture))
        {
            culture = _appLanguagesService.DefaultLanguageCode;
        }

        var result = new CultureInfo(culture);
        return result;
    }

    public void ApplyCultureInfo()
    {
        var cultureInfo = GetCultureInfo();
        Thread.CurrentThread.CurrentCulture = cultureInfo;
        Thread.CurrentThread.CurrentUICulture = cultureInfo;
        CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
        CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
    }

    private string GetCulture(AvailableAppLanguages appCulture)
    {
        if (appCulture != AvailableAppLanguages.System)
        {
            return _appLanguagesService.MapSettingsLanguage(appCulture);
        }

        var result = MapMachineLanguage();
        return result;
    }

    private static string MapMachineLanguage()
    {
        // Example: "de-AT" splits to "de" and becomes "de-DE", while "ja-JP" is unlisted.
        return GetLanguageCodeWithoutCountry() switch
        {
            "de" => "de-DE",
            "pt" => "pt-BR",
            "en" => "en-US",
            "fr" => "fr-FR",
            "es" => "es-ES",
            "nl" => "nl-NL",
            "sv" => "sv-SE",
            "tr" => "tr-TR",
            _ => string.Empty,
        };
    }

    private static string GetLanguageCodeWithoutCountry()
    {
        // This reads the calling thread's UI culture, which ApplyCultureInfo overwrites. Later
        // calls on that thread therefore see the applied culture rather than the one the thread
        // started with.
        var result = Thread.CurrentThread.CurrentUICulture.Name.Split('-')[0];
        return result;
    }
}
