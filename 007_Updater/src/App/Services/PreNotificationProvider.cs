/*
 * Fetches the prenotification HTML for a language from a URL, but only when the URL passes the
 * whitelist check. It tries a language-specific variant of the URL first and then the URL as
 * given. If both downloads fail or the URL is rejected, it returns the local error page from
 * IPreNotificationErrorProvider.
 */
using System;
using Updater.Common.Adapter;
using Updater.Common.Logging;

namespace Updater.App.Services
{
    public class PreNotificationProvider : IPreNotificationProvider
    {
        private readonly ILogger _logger;
        private readonly IPreNotificationErrorProvider _preNotificationErrorProvider;
        private readonly IWebClient _webClient;
        private readonly IWhitelistUrlValidator _whitelistUrlValidator;

        public PreNotificationProvider(ILogger logger, IPreNotificationErrorProvider preNotificationErrorProvider, IWebClient webClient, IWhitelistUrlValidator whitelistUrlValidator)
        {
            _logger = logger;
            _preNotificationErrorProvider = preNotificationErrorProvider;
            _webClient = webClient;
            _whitelistUrlValidator = whitelistUrlValidator;

            // Set once in the constructor, so every DownloadString on this shared web client
            // decodes the response as UTF-8.
            _webClient.SetEncoding(System.Text.Encoding.UTF8);
        }

        public string DownloadPreNotificationFromUrl(string preNotificationUrl, string language)
        {
            // A rejected URL is never requested; the local error page is returned directly.
            if (_whitelistUrlValidator.CheckUrl(preNotificationUrl))
            {
                return DownloadPreNotification(preNotificationUrl, language);
            }

            _logger.Error("PreNotificationProvider-DownloadPreNotificationFromUrl: PreNotificationUrl {0} is invalid", preNotificationUrl);
            return _preNotificationErrorProvider.GetPreNotificationErrorHtml(language);
        }

        private string DownloadPreNotification(string preNotificationUrl, string language)
        {
            // Inserts "_" plus the language before the first ".html". For example, notice.html
            // with language "de" is requested first as notice_de.html. Only if that returns null
            // is the unchanged URL tried.
            var preNotificationString = CallWebClientDownloadString(preNotificationUrl.Substring(0, preNotificationUrl.IndexOf(".html", StringComparison.Ordinal)) + "_" + language + ".html") ?? 
                                        CallWebClientDownloadString(preNotificationUrl);

            if (preNotificationString == null)
                preNotificationString = _preNotificationErrorProvider.GetPreNotificationErrorHtml(language);

            return preNotificationString;
        }

        /// <summary>
        /// Turns any download exception into a null result, which DownloadPreNotification uses as
        /// the signal to try the next source. The failure is logged at Info level, not as an error.
        /// </summary>
        private string CallWebClientDownloadString(string url)
        {
            _logger.Info("PreNotificationProvider-CallWebClientDownloadString: Loading update prenotification from {0}", url);
            try
            {
                return _webClient.DownloadString(url);
            }
            catch (Exception x)
            {
                _logger.Info("PreNotificationProvider-CallWebClientDownloadString: Failed to load update prenotification from {0}", url, x);
                return null;
            }
        }
    }
}
