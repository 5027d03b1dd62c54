/*
 * Exposes a default language code and checks or maps culture values to strings.
 */
namespace App.Core.Services
{
    public interface IAppLanguagesService
    {
        string DefaultLanguageCode { get; }

        bool IsSupportedLanguage(string cultureCode);

        string MapSettingsLanguage(Common.Enumerations.AvailableAppLanguages appCulture);
    }
}
