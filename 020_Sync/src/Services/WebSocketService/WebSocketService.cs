/*
 * Supplies the pid to subscribe to and reacts to doorbell messages by refreshing all users' space
 * information for as long as the top-level chash keeps changing. _inProgress, guarded by
 * _progressLock, lets only one refresh loop run at a time. Concurrent callers only store the
 * newest chash in LastTldChash, and the running loop picks it up after its delay. Each chash value
 * has its own lock.
 */
using Common.Adapter;
using Common.Exceptions;
using Common.Logging;
using Common.UserManagement;
using Core.API;
using Core.Utils;
using Sync.WebSocket;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Sync.Services.WebSocketService;

public class WebSocketService(
    ILogger logger,
    IApiService apiService,
    IUserCache userCache,
    IPC.ISyncToAppCommunicator syncToAppCommunicator,
    ITask task,
    ISyncDirInfoProvider syncDirInfoProvider)
    : IWebSocketService
{
    /// <summary>
    /// Applied as 30 × 1000 = 30,000 ms after each successful refresh.
    /// </summary>
    private const int DelayInSeconds = 30;

    private readonly object _progressLock = new();
    private readonly object _lastTldChashLock = new();
    private readonly object _lastCheckedTldChashLock = new();
    private readonly ISyncDirInfoProvider _syncDirInfoProvider = syncDirInfoProvider;
    private readonly IPC.ISyncToAppCommunicator _syncToAppCommunicator = syncToAppCommunicator;
    private readonly ITask _task = task;
    protected readonly IApiService ApiService = apiService;
    protected readonly ILogger Log = logger;
    protected readonly IUserCache UserCache = userCache;

    private bool _inProgress;
    private string _lastTldChashInternal = string.Empty;
    private string _lastCheckedTldChashInternal = string.Empty;

    /// <summary>
    /// Clearing both values makes them equal, which ends a running loop. The next doorbell with a
    /// non-empty chash starts a new one.
    /// </summary>
    public void Reset()
    {
        LastTldChash = string.Empty;
        LastCheckedTldChash = string.Empty;
    }

    /// <summary>
    /// The list holds at most one pid: the root folder when team folder sync is enabled, otherwise
    /// the home folder. It is empty when the home pid is blank. Exceptions are logged and rethrown.
    /// </summary>
    public IEnumerable<string> GetPidsToSubscribe()
    {
        var pidsToSubscribe = new List<string>();

        try
        {
            UserCache.TryGetCurrentUser(out var user);
            var homePid = GetHomePid(user);

            if (string.IsNullOrWhiteSpace(homePid))
            {
                return pidsToSubscribe;
            }

            if (user.IsTeamFolderSyncEnabled)
            {
                pidsToSubscribe.Add(GetRootFolderPid());
            }
            else
            {
                pidsToSubscribe.Add(homePid);
            }
        }
        catch (HashSupportException ex)
        {
            Log.Fatal("Hashes not supported for account", ex);
            throw;
        }
        catch (Exception ex)
        {
            Log.Error("Get pids to subscribe failed.", ex);
            throw;
        }

        return pidsToSubscribe;
    }

    public async Task UpdateQuotaIfChangedTldChash(DoorBellMessageReceivedEventArgs doorBellEventArgs)
    {
        var tldChash = doorBellEventArgs.TldChash;
        // Stored before the progress check, so a loop that is already running sees the newer value
        // even though this call returns at once.
        LastTldChash = tldChash;

        lock (_progressLock)
        {
            if (_inProgress)
            {
                return;
            }

            _inProgress = true;
        }

        // For example, doorbell A starts the loop, which refreshes, marks A checked and waits. B
        // arrives during the wait, is stored, and its call returns. After the delay B differs from
        // A, so the loop refreshes again, marks B and exits.
        while (LastTldChash != LastCheckedTldChash)
        {
            try
            {
                // The snapshot is taken before the refresh, so a chash that arrives during the
                // refresh is not marked checked and causes another pass.
                tldChash = LastTldChash;

                if (!_syncToAppCommunicator.UpdateAllUsersSpaceInformation())
                {
                    Log.Info("Cannot update zone from websocket client");
                    Reset();
                    break;
                }

                LastCheckedTldChash = tldChash;
                await _task.Delay(DelayInSeconds * 1000);
            }
            catch (Exception ex)
            {
                // Any failure, including one from the delay, is logged, clears both values and
                // ends the loop. The exception does not leave the method.
                Log.Warn("UpdateQuotaIfChangedTldChash Failed", ex);
                Reset();
                break;
            }
        }

        // Reached on every exit from the loop, so the flag is always released for the next
        // doorbell.
        lock (_progressLock)
        {
            _inProgress = false;
        }
    }

    protected string GetHomePid(InMemoryUser user)
    {
        var homePath = user.Home;
        if (string.IsNullOrWhiteSpace(homePath))
        {
            return string.Empty;
        }

        // Blocks on the asynchronous call through Result and returns the Id from the metadata
        // response.
        var response = ApiService.ExecuteWithAccessTokenAsync(new GetMetadata(string.Empty, homePath)).Result;
        return response.Id;
    }

    private string GetRootFolderPid()
    {
        // Also blocks through Result; it lists the root path "/" and returns its Id.
        var rootDirInfo = _syncDirInfoProvider.GetDirInfoByPath("/", true).Result;
        return rootDirInfo.Id;
    }

    /// <summary>
    /// Reads and writes go through _lastTldChashLock, because the doorbell caller and the running
    /// loop touch this value from different calls.
    /// </summary>
    private string LastTldChash
    {
        get
        {
            lock (_lastTldChashLock)
            {
                return _lastTldChashInternal;
            }
        }
        set
        {
            lock (_lastTldChashLock)
            {
                _lastTldChashInternal = value;
            }
        }
    }
    
    private string LastCheckedTldChash
    {
        get
        {
            lock (_lastCheckedTldChashLock)
            {
                return _lastCheckedTldChashInternal;
            }
        }
        set
        {
            lock (_lastCheckedTldChashLock)
            {
                _lastCheckedTldChashInternal = value;
            }
        }
    }
}
