/*
 * Builds a ShowNotificationData with no input.
 */
using Hub.Common.MessageData;

namespace App.Core.Notifications
{
    public interface ISyncErrorNotificationBuilder
    {
        ShowNotificationData BuildSyncErrorNotification();
    }
}
