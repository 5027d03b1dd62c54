/*
 * Lists the languages offered for selection, mapping each AvailableAppLanguages value to its
 * display text from AppResources, with en-US as the default code.
 */
using App.Core.Services;
using Common.Enumerations;
using Pririnor.App.Resources;

namespace Pririnor.App.Services.AppLanguagesService
{
    public class AppLanguagesService : BaseAppLanguagesService
    {
        public override string DefaultLanguageCode => "en-US";


        public override Dictionary<AvailableAppLanguages, string> GetLanguages()
        {
            // A new dictionary is built on every call, so the display texts are read in the
            // resource culture current at that moment; a repeated key would throw
            // ArgumentException while the dictionary is built.
            return new Dictionary<AvailableAppLanguages, string>
            {
                { AvailableAppLanguages.System, AppResources.App_System_Language },
                { AvailableAppLanguages.De,         AppResources.App_Language_German },
                { AvailableAppLanguages.En,        AppResources.App_Language_English },
                { AvailableAppLanguages.Fr,         AppResources.App_Language_French },
                { AvailableAppLanguages.Es,        AppResources.App_Language_Espanol },
            };
        }
    }
}
