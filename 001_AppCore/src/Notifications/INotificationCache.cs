/*
 * Sends a ShowNotificationData as an awaitable call.
 */
using Hub.Common.MessageData;

namespace App.Core.Notifications
{
    public interface INotificationCache
    {
        Task SendNotification(ShowNotificationData notificationData);
    }
}
