/*
 * Drives the update prenotification dialog. It creates the view through the factory, runs it
 * through the application adapter, and records the user's accept, reject and silent-update
 * choices. Those choices are written into the model supplied to its constructor, the only place
 * this class keeps them.
 */
using Updater.App.Adapter;
using Updater.App.Models;
using Updater.App.Services;
using Updater.App.Views;
using Updater.Common.Logging;

namespace Updater.App.Presenters
{
    public class UpdatePrenotificationPresenter : IUpdatePrenotificationPresenter
    {
        private readonly IApplication _applicationAdapter;
        private readonly ILogger _logger;
        private readonly IModelViewPresenterFactory _modelViewPresenterFactory;

        private IUpdatePrenotificationView _updatePrenotificationView;
        private readonly UpdatePrenotificationModel _prenotificationModel;

        public UpdatePrenotificationPresenter(IApplication applicationAdapter,
            ILogger logger,
            IModelViewPresenterFactory modelViewPresenterFactory,
            UpdatePrenotificationModel prenotificationModel)
        {
            _applicationAdapter = applicationAdapter;
            _logger = logger;
            _modelViewPresenterFactory = modelViewPresenterFactory;
            _prenotificationModel = prenotificationModel;
        }

        /// <summary>
        /// Accepting and rejecting both set the flag and then dispose the view. Either one needs
        /// InitView to have run first, because until then _updatePrenotificationView is null.
        /// </summary>
        public void UserAccepts()
        {
            _logger.Info("UpdatePrenotificationPresenter-UserAccepts: User clicks accept");
            this._prenotificationModel.UserHasAccepted = true;
            _updatePrenotificationView.Dispose();
        }

        public void UserRejects()
        {
            _logger.Info("UpdatePrenotificationPresenter-UserRejects: user clicks reject");
            this._prenotificationModel.UserHasAccepted = false;
            _updatePrenotificationView.Dispose();
        }

        /// <summary>
        /// Requires InitView first, then passes the created view to the application adapter's Run.
        /// </summary>
        public void DisplayNotification()
        {
            _applicationAdapter.Run(_updatePrenotificationView);
        }

        /// <summary>
        /// Hands this presenter to the factory so the created view can call back into it.
        /// </summary>
        public void InitView()
        {
            _updatePrenotificationView = _modelViewPresenterFactory.CreateUpdatePrenotificationView(this);
        }

        public void SilentUpdatesChanged(bool _checked)
        {
            _logger.Info("UpdatePrenotificationPresenter-SilentUpdatesChanged: User clicks silent update option, value is {0}", _checked);
            _prenotificationModel.SilentUpdatesEnabled = _checked;
        }

        /// <summary>
        /// Gives the view its starting checkbox state from the model.
        /// </summary>
        public bool InitialSilentUpdatesCheckedValue()
        {
            return _prenotificationModel.SilentUpdatesEnabled;
        }

        public string WebContainerHtml()
        {
            return _prenotificationModel.UpdatePrenotificationHtml;
        }
    }
}
