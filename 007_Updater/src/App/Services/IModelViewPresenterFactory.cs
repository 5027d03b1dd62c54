using Updater.App.Models;
using Updater.App.Presenters;
using Updater.App.Views;
using Updater.Common.Models;

namespace Updater.App.Services
{
    /// <summary>
    /// A factory for creating models, views and presenters.
    /// </summary>
    public interface IModelViewPresenterFactory
    {
        /// <summary>
        /// Creates the update prenotification model.
        /// </summary>
        /// <param name="updateConfigPayload">The update configuration payload.</param>
        /// <param name="appConfig">The app configuration.</param>
        /// <param name="updatePrenotificationHtml">The update prenotification html.</param>
        /// <returns>UpdatePrenotificationModel.</returns>
        UpdatePrenotificationModel CreateUpdatePrenotificationModel(UpdateConfigPayload updateConfigPayload, AppConfig appConfig, string updatePrenotificationHtml);

        /// <summary>
        /// Creates the update prenotification presenter.
        /// </summary>
        /// <param name="updatePrenotificationModel">The update prenotification model.</param>
        /// <returns>IUpdatePrenotificationPresenter.</returns>
        IUpdatePrenotificationPresenter CreateUpdatePrenotificationPresenter(UpdatePrenotificationModel updatePrenotificationModel);

        /// <summary>
        /// Creates the prenotification view bound to its presenter; create the presenter first.
        /// </summary>
        IUpdatePrenotificationView CreateUpdatePrenotificationView(IUpdatePrenotificationPresenter updatePrenotificationPresenter);
    }
}
