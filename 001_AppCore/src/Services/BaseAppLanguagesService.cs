using Common.Enumerations;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.Services;

public abstract class BaseAppLanguagesService : IAppLanguagesService
{
    public abstract string DefaultLanguageCode { get; }

    public abstract Dictionary<AvailableAppLanguages, string> GetLanguages();

    /// <summary>
    /// A code is supported when some available language maps to it; unknown enum values map to the
    /// default code.
    /// </summary>
    public bool IsSupportedLanguage(string cultureCode)
    {
        return GetLanguages().Select(sl => MapSettingsLanguage(sl.Key)).Contains(cultureCode);
    }

    public string MapSettingsLanguage(AvailableAppLanguages appCulture)
    {
        return appCulture switch
        {
            AvailableAppLanguages.Deutsch => "de-DE",
            AvailableAppLanguages.English => "en-US",
            AvailableAppLanguages.Portugues => "pt-BR",
            AvailableAppLanguages.Français => "fr-FR",
            AvailableAppLanguages.Español => "es-ES",
            AvailableAppLanguages.Dutch => "nl-NL",
            AvailableAppLanguages.Swedish => "sv-SE",
            AvailableAppLanguages.Turkish => "tr-TR",
            _ => DefaultLanguageCode,
        };
    }
}
