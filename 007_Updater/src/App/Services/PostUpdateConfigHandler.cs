/*
 * Persists the user's choice about showing the prenotification to the post-update config file as
 * serialized JSON. It also detects whether the dialog changed that choice. UpdateController calls
 * UserChangedSilentUpdatesOption first and calls SaveDisplayUpdatePreNotification only when it
 * returns true.
 */
using System;
using Updater.App.Models;
using Updater.Common.Adapter;
using Updater.Common.Logging;
using Updater.Common.Models;
using Updater.Common.Services;

namespace Updater.App.Services
{
    public class PostUpdateConfigHandler : IPostUpdateConfigHandler
    {
        private readonly IFile _file;
        private readonly IJavaScriptSerializer _javaScriptSerializer;
        private readonly ILogger _logger;
        private readonly IUpdaterSettings _updaterSettings;

        public PostUpdateConfigHandler(IFile file, IJavaScriptSerializer javascriptSerializer, ILogger logger, IUpdaterSettings updaterSettings)
        {
            _updaterSettings = updaterSettings;
            _file = file;
            _javaScriptSerializer = javascriptSerializer;
            _logger = logger;
        }

        /// <summary>
        /// The flag is written as the inverse of the model's silent updates choice. Write failures are
        /// logged and swallowed, so the update still runs.
        /// </summary>
        public void SaveDisplayUpdatePreNotification(UpdatePrenotificationModel updatePrenotificationModel)
        {
            // The model carries only this one flag, so the written file holds nothing else from
            // the app config.
            var postUpdateConfigModel = new PostUpdateConfigModel
            {
                DisplayUpdatePreNotification = !updatePrenotificationModel.SilentUpdatesEnabled
            };

            try
            {
                var serializedPostUpdateConfigJsonModel = _javaScriptSerializer.Serialize(postUpdateConfigModel);
                _logger.Info("PostUpdateConfigHandler-SaveDisplayUpdatePreNotification: save PostUpdateConfig to file " + _updaterSettings.PostUpdateConfigPath);
                _file.WriteAllText(_updaterSettings.PostUpdateConfigPath, serializedPostUpdateConfigJsonModel);
            }
            catch (Exception x)
            {
                _logger.Error("PostUpdateConfigHandler-SaveDisplayUpdatePreNotification: Failed to save PostUpdateConfig", x);
            }
        }

        public bool UserChangedSilentUpdatesOption(AppConfig appConfig, UpdatePrenotificationModel updatePrenotificationModel)
        {
            // The model starts with SilentUpdatesEnabled equal to the inverse of
            // DisplayUpdatePreNotification, so equality means the user flipped it. Example:
            // DisplayUpdatePreNotification true gives a starting SilentUpdatesEnabled of false; if
            // the user ticks silent updates it becomes true, true == true, and the result is true.
            return appConfig.DisplayUpdatePreNotification == updatePrenotificationModel.SilentUpdatesEnabled;
        }
    }
}
