/*
 * Two values; Single is first, so it is the enum's default.
 */
namespace App.Core.Notifications
{
    public enum SyncErrorNotificationMultiplicity
    {
        Single,
        Multiple
    }
}
