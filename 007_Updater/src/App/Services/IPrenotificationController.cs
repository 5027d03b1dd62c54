using Updater.App.Models;
using Updater.Common.Models;

namespace Updater.App.Services
{
    /// <summary>
    /// The prenotification controller interface.
    /// </summary>
    public interface IPrenotificationController
    {
        /// <summary>
        /// Controls the response to an update confirmation action.
        /// </summary>
        /// <param name="updateConfigPayload">The update configuration payload.</param>
        /// <param name="appConfig">The app configuration.</param>
        /// <returns>An <see cref="UpdatePrenotificationModel"/> object.</returns>
        UpdatePrenotificationModel UserAcceptsUpdate(UpdateConfigPayload updateConfigPayload, AppConfig appConfig);
    }
}
