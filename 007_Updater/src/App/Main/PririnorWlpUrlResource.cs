using System.Collections.Generic;
using Updater.App.Services;

namespace Updater.App.Main
{
    /// <summary>
    /// FAQ links for the update error message, one per culture CustomResourceManager knows. The
    /// help portal's address is not in the sources: every culture points at the FAQ page on the
    /// production download domain of PririnorUpdaterSettings.
    /// </summary>
    public class PririnorWlpUrlResource : IWlpUrlResource
    {
        private const string FaqUrl = "https://partnerfiles.example/pririnor/faq.html";

        public Dictionary<string, string> NotifyErrorMandatoryUpdateFaqRrl { get; } = new Dictionary<string, string>
        {
            { "de-DE", FaqUrl }, { "en-US", FaqUrl }, { "es-ES", FaqUrl }, { "fr-FR", FaqUrl },
            { "nl-NL", FaqUrl }, { "pt-BR", FaqUrl }, { "tr-TR", FaqUrl }, { "sv-SE", FaqUrl }
        };
    }
}
