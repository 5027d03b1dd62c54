/*
 * Runs the prenotification step for a pending update. It fetches the HTML for the current channel
 * in the user's language, builds the model and presenter through the factory, and shows the
 * dialog. It then returns the same model instance, so the caller can read UserHasAccepted and
 * SilentUpdatesEnabled from it.
 */
using System.Globalization;
using Updater.App.Models;
using Updater.App.Presenters;
using Updater.Common.Models;
using Updater.Common.Services.ChannelUriSelector;

namespace Updater.App.Services
{
    public class PrenotificationController : IPrenotificationController
    {
        private readonly IModelViewPresenterFactory _modelViewPresenterFactory;
        private readonly IPreNotificationProvider _preNotificationProvider;
        private readonly IChannelUrlSelector _channelUrlSelector;

        public PrenotificationController(IModelViewPresenterFactory modelViewPresenterFactory, IPreNotificationProvider preNotificationProvider, IChannelUrlSelector channelUrlSelector)
        {
            _modelViewPresenterFactory = modelViewPresenterFactory;
            _preNotificationProvider = preNotificationProvider;
            _channelUrlSelector = channelUrlSelector;
        }

        public UpdatePrenotificationModel UserAcceptsUpdate(UpdateConfigPayload updateConfigPayload, AppConfig appConfig)
        {
            // The language is reduced to its two-letter ISO code, so "de-DE" becomes "de". An
            // unknown culture name makes the CultureInfo constructor throw
            // CultureNotFoundException.
            var preNotificationHtml = _preNotificationProvider.DownloadPreNotificationFromUrl(_channelUrlSelector.GetPreNotificationUrlForCurrentChannel(), 
                new CultureInfo(appConfig.Language).TwoLetterISOLanguageName);

            var updatePrenotificationModel = _modelViewPresenterFactory.CreateUpdatePrenotificationModel(updateConfigPayload, appConfig, preNotificationHtml);
            var updatePrenotificationPresenter = _modelViewPresenterFactory.CreateUpdatePrenotificationPresenter(updatePrenotificationModel);

            // The view must be initialized before DisplayNotification, and both run before the
            // model is returned, so the user's answer is already on the model when
            // UserAcceptsUpdate returns.
            updatePrenotificationPresenter.InitView();
            updatePrenotificationPresenter.DisplayNotification();

            return updatePrenotificationModel;
        }
    }
}
