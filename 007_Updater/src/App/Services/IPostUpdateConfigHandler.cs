/*
 * Stores the prenotification choice held in an UpdatePrenotificationModel, and compares the model
 * with AppConfig to see whether the silent updates option changed.
 */
using Updater.App.Models;

namespace Updater.App.Services
{
    public interface IPostUpdateConfigHandler
    {
        void SaveDisplayUpdatePreNotification(UpdatePrenotificationModel updatePrenotificationModel);
        bool UserChangedSilentUpdatesOption(AppConfig appConfig, UpdatePrenotificationModel updatePrenotificationModel);
    }
}
