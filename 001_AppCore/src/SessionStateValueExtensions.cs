using Common.Enumerations;

namespace App.Core
{
    public static class SessionStateValueExtensions
    {
        /// <summary>
        /// Sync can be switched on or off only while the sync process reports its state: stopped,
        /// disabled, idle, syncing or warning. While connecting, logging in or blocked it cannot.
        /// </summary>
        public static bool CanToggle(this SessionStateValue sessionState) => sessionState is
            SessionStateValue.Disabled or
            SessionStateValue.SyncStopped or
            SessionStateValue.InactiveSyncWithErrors or
            SessionStateValue.InactiveSyncWithoutErrors or
            SessionStateValue.SyncInProgress or
            SessionStateValue.UpSyncInProgress or
            SessionStateValue.DownSyncInProgress or
            SessionStateValue.Presyncing or
            SessionStateValue.Warning;
    }
}
