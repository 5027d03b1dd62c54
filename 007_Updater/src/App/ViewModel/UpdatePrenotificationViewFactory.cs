/*
 * Supplies the Windows Forms prenotification window to ModelViewPresenterFactory: the application
 * adapter and logger go to the base constructor, while the resource manager is kept here for each
 * new view's texts.
 */
using Updater.App.Adapter;
using Updater.App.Presenters;
using Updater.App.Services;
using Updater.App.Views;
using Updater.Common.Logging;

namespace Updater.App.ViewModel
{
    /// <summary>
    /// Builds the models and presenters of ModelViewPresenterFactory with the Windows Forms view.
    /// </summary>
    public class UpdatePrenotificationViewFactory : ModelViewPresenterFactory
    {
        private readonly ICustomResourceManager _customResourceManager;

        public UpdatePrenotificationViewFactory(IApplication applicationAdapter, ILogger logger, ICustomResourceManager customResourceManager)
            : base(applicationAdapter, logger)
        {
            _customResourceManager = customResourceManager;
        }

        /// <summary>
        /// Each call builds a new form bound to the given presenter; nothing is cached.
        /// </summary>
        public override IUpdatePrenotificationView CreateUpdatePrenotificationView(IUpdatePrenotificationPresenter updatePrenotificationPresenter)
        {
            return new UpdatePrenotificationView(updatePrenotificationPresenter, _customResourceManager);
        }
    }
}
