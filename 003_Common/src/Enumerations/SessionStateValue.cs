/*
 * Session states from login and connection through sync progress to stopped, failed or disabled.
 * Numbers are implicit and follow declaration order, so inserting a member renumbers every later
 * one; Offline is 0.
 */
namespace Common.Enumerations
{
    public enum SessionStateValue
    {
        Offline,
        Connecting,
        UpSyncInProgress,
        DownSyncInProgress,
        SyncStopped,
        InactiveSyncWithErrors,
        InactiveSyncWithoutErrors,
        SyncInProgress,
        Preparing,
        Uninitialized,
        Disabled,
        ApiNotAvailable,
        MultifolderConfigurationPending,
        Presyncing,
        Warning,
        BlockedByPackageManager,
        Failed,
        Waiting,
        LogoutDelayed,
        NotActive,
        SwitchedOut,
        NotLoggedIn,
        LoggingIn,
        LoggingOut,
        LoggedOut
    }
}
