/*
 * Loads the local HTML page shown when the real prenotification cannot be fetched. It looks in the
 * WebViews folder under the application startup path and first tries a file for the requested
 * language. If that read throws, it falls back to the file without a language suffix.
 */
using System;
using System.IO;
using Updater.App.Adapter;
using Updater.Common.Adapter;
using Updater.Common.Logging;

namespace Updater.App.Services
{
    public class PreNotificationErrorProvider : IPreNotificationErrorProvider
    {
        private readonly IApplication _application;
        private readonly IFile _file;
        private readonly ILogger _logger;

        private const string TemplateName = "PreNotificationError";

        public PreNotificationErrorProvider(IApplication application, IFile file, ILogger logger)
        {
            _application = application;
            _file = file;
            _logger = logger;
        }

        public string GetPreNotificationErrorHtml(string language)
        {
            _logger.Info("PreNotificationErrorProvider-GetPreNotificationErrorHtml: Loading error prenotification for language {0}", language);
            try
            {
                // For language "de" this reads WebViews/PreNotificationError_de.html under the
                // startup path.
                return _file.ReadAllText(Path.Combine(_application.StartupPath(), Path.Combine("WebViews", TemplateName + "_" + language + ".html")));
            }
            catch (Exception x)
            {
                _logger.Error("PreNotificationErrorProvider-GetPreNotificationErrorHtml: Failed to load error prenotification for language {0}", language, x);
                _logger.Info("PreNotificationErrorProvider-GetPreNotificationErrorHtml: Loading default error prenotification {0}", language);
                // The fallback read has no try block, so if PreNotificationError.html is also
                // missing, that exception reaches the caller.
                return _file.ReadAllText(Path.Combine(_application.StartupPath(), Path.Combine("WebViews", TemplateName + ".html")));
            }
        }
    }
}
