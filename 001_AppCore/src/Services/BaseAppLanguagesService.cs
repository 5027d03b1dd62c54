/*
 * Base for app language services. Subclasses supply the language list and the default code, and
 * this class maps list entries to culture codes and checks whether a code is supported.
 */
using Common.Enumerations;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.Services;

public abstract class BaseAppLanguagesService : IAppLanguagesService
{
    public abstract string DefaultLanguageCode { get; }

    public abstract Dictionary<AvailableAppLanguages, string> GetLanguages();

    public bool IsSupportedLanguage(string cultureCode)
    {
        // A code counts as supported only if it exactly equals the mapped code of some listed
        // language. For example, "de-DE" needs AvailableAppLanguages.De in the list.
        return GetLanguages().Select(sl => MapSettingsLanguage(sl.Key)).Contains(cultureCode);
    }

    public string MapSettingsLanguage(AvailableAppLanguages appCulture)
    {
        // Values outside the eight listed map to the subclass's default code.
        return appCulture switch
        {
            AvailableAppLanguages.De => "de-DE",
            AvailableAppLanguages.En => "en-US",
            AvailableAppLanguages.Pt => "pt-BR",
            AvailableAppLanguages.Fr => "fr-FR",
            AvailableAppLanguages.Es => "es-ES",
            AvailableAppLanguages.Nl => "nl-NL",
            AvailableAppLanguages.Sv => "sv-SE",
            AvailableAppLanguages.Tr => "tr-TR",
            _ => DefaultLanguageCode,
        };
    }
}
