using App.Core;
using App.Core.Notifications;
using App.Core.Services;
using Common.Enumerations;
using Common.Logging;
using Core.Services;
using Core.Sync;
using Core.Utils.EventManagement;
using Pririnor.Tests.Common;
using Xunit;

namespace Pririnor.Tests.AppCore;

public class SyncStateTests
{
    /// <summary>
    /// The sync process pushes every state it passes through: a passing state (WaitFor...,
    /// Reconnecting) leaves the session state as it was, ApiNotAvailable is shown as such.
    /// </summary>
    [Fact]
    public void Passing_sync_states_keep_the_session_state_and_an_unavailable_api_is_shown()
    {
        var events = new EventManager();
        var session = new SessionState(Fake.Of<ILogger>(), events, Fake.Of<IRefreshSharesWorkerController>(), Fake.Of<IUiNotificationService>());
        session.RegisterSessionEvents();
        var idle = new SyncStateInformation { SyncState = SyncState.Idle };
        events.RaiseSyncStateChanged(idle, idle);

        foreach (var passing in new[] { SyncState.WaitForPause, SyncState.WaitForOffline, SyncState.WaitForReconnecting, SyncState.Reconnecting, SyncState.WaitForApiNotAvailable })
        {
            events.RaiseSyncStateChanged(idle, new SyncStateInformation { SyncState = passing });
            Assert.Equal(SessionStateValue.InactiveSyncWithoutErrors, session.CurrentSessionStateValue);
        }

        events.RaiseSyncStateChanged(idle, new SyncStateInformation { SyncState = SyncState.ApiNotAvailable });
        Assert.Equal(SessionStateValue.ApiNotAvailable, session.CurrentSessionStateValue);
    }

    /// <summary>A sync error's local path is split at the system's separator into the name and folder the UI shows.</summary>
    [Fact]
    public void A_sync_error_shows_the_name_and_folder_of_its_local_path()
    {
        var service = new SyncErrorNotificationService(Fake.Of<ILogger>(), Fake.Of<IServerPathService>());
        var local = Path.Combine(Path.GetTempPath(), "Sync", "folder", "a.txt");

        var entry = service.GetNameAndParentPathForLocalPath(local);

        Assert.Equal("a.txt", entry.Name);
        Assert.Equal(Path.Combine(Path.GetTempPath(), "Sync", "folder") + Path.DirectorySeparatorChar, entry.ParentPath);
    }
}
