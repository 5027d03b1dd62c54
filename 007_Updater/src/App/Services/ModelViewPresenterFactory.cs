/*
 * Builds the model and presenter for the update prenotification dialog. Subclasses supply the view
 * through the abstract CreateUpdatePrenotificationView, and the presenter receives this factory
 * along with the model.
 */
using Updater.App.Adapter;
using Updater.App.Models;
using Updater.App.Presenters;
using Updater.App.Views;
using Updater.Common.Logging;
using Updater.Common.Models;

namespace Updater.App.Services
{
    public abstract class ModelViewPresenterFactory : IModelViewPresenterFactory
    {
        private readonly IApplication _applicationAdapter;
        private readonly ILogger _logger;
        
        protected ModelViewPresenterFactory(IApplication applicationAdapter, ILogger logger)
        {
            _applicationAdapter = applicationAdapter;
            _logger = logger;
        }

        public UpdatePrenotificationModel CreateUpdatePrenotificationModel(UpdateConfigPayload updateConfigPayload, AppConfig appConfig, string updatePrenotificationHtml)
        {
            // The model starts with UserHasAccepted false, and SilentUpdatesEnabled starts as the
            // inverse of DisplayUpdatePreNotification in the app config. PostUpdateConfigHandler
            // relies on this starting value to detect a user change.
            return new UpdatePrenotificationModel
            {
                UpdateConfigPayload = updateConfigPayload,
                UserHasAccepted = false,
                SilentUpdatesEnabled = !appConfig.DisplayUpdatePreNotification,
                UpdatePrenotificationHtml = updatePrenotificationHtml
            };
        }

        public IUpdatePrenotificationPresenter CreateUpdatePrenotificationPresenter(UpdatePrenotificationModel updatePrenotificationModel)
        {
            // Passes the factory itself, so the presenter can reach
            // CreateUpdatePrenotificationView on the concrete subclass.
            return new UpdatePrenotificationPresenter(_applicationAdapter, _logger, this, updatePrenotificationModel);
        }

        public abstract IUpdatePrenotificationView CreateUpdatePrenotificationView(IUpdatePrenotificationPresenter updatePrenotificationPresenter);
    }
}
