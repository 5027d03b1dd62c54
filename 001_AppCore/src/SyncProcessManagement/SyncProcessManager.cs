/*
 * Owns the sync process for the current user. StartSyncProcess builds start info from the
 * encrypted account, the communication host's port and the executable path under the app's base
 * directory, then starts the process. StopSyncProcess stops the process and forgets it. At most
 * one process is held, and a second start without a stop does nothing.
 */
using Common.Adapter;
using Common.DB.Encryption;
using Common.Logging;
using Common.Services.AppService;
using Common.UserManagement;
using System;
using System.IO;

using App.Core.IPC;
using App.Core.ProcessManagement;

namespace App.Core.SyncProcessManagement;

public class SyncProcessManager : ISyncProcessManager
{
    private readonly IUserCache _userCache;
    private readonly ISyncProcessFactory _syncProcessFactory;
    private readonly IUserEncryption _userEncryption;
    private readonly IAppService _appService;
    private readonly ILogger _logger;
    private readonly ISyncToAppCommunicationHost _syncToAppCommunicationHost;
    private readonly IDirectory _directory;
    private readonly IPath _path;
    private readonly IProcessPathProvider _processPathProvider;

    /// <summary>
    /// This is null when this manager holds no process; StartSyncProcess sets it and
    /// StopSyncProcess clears it.
    /// </summary>
    private ISyncProcess _syncProcess;

    public SyncProcessManager(IUserCache userCache, ISyncProcessFactory syncProcessFactory, IUserEncryption userEncryption, IAppService appService, ILogger logger, ISyncToAppCommunicationHost syncToAppCommunicationHost, IDirectory directory, IProcessPathProvider processPathProvider, IPath path)
    {
        _userCache = userCache;
        _syncProcessFactory = syncProcessFactory;
        _userEncryption = userEncryption;
        _appService = appService;
        _logger = logger;
        _syncToAppCommunicationHost = syncToAppCommunicationHost;
        _directory = directory;
        _processPathProvider = processPathProvider;
        _path = path;
    }

    public void StartSyncProcess()
    {
        if (_syncProcess != null)
        {
            return;
        }

        _syncProcess = CreateSyncProcessForCurrentUser();

        _syncProcess.Start();
    }

    private ISyncProcess CreateSyncProcessForCurrentUser()
    {
        var currentUser = _userCache.GetCurrentUser();
        var communicationPort = _syncToAppCommunicationHost.CommunicationPort;
        var syncProcessStartInfo = CreateSyncProcessStartInfo(currentUser, communicationPort);

        var syncProcess = _syncProcessFactory.CreateSyncProcess(syncProcessStartInfo);
        return syncProcess;
    }

    private SyncProcessStartInfo CreateSyncProcessStartInfo(InMemoryUser inMemoryUser, int communicationPort)
    {
        // The account is encrypted before it is passed as a command-line argument, where
        // SyncProcess also uses it as the mutex name.
        var accountId = _userEncryption.EncryptValue(inMemoryUser.Account);

        var fullFilePath = GetFullFilePath();

        // The log shows only hash codes of the account id and path, not the values themselves.
        _logger.Info($"start sync.exe with accountId:{accountId.GetHashCode()} with port:{communicationPort} fullFilePath:{fullFilePath.GetHashCode()}");

        var syncProcessStartInfo = new SyncProcessStartInfo
        {
            ExecutableName = fullFilePath,
            AccountId = accountId,
            CommunicationPort = communicationPort
        };

        return syncProcessStartInfo;
    }

    public void StopSyncProcess()
    {
        _syncProcess?.Stop();
        // The field is cleared even when no process was held, so the next StartSyncProcess creates
        // a new one.
        _syncProcess = null;
    }

    private string GetFullFilePath()
    {
        var commonDirectory = AppDomain.CurrentDomain.BaseDirectory;
        var relativePath = _processPathProvider.SyncProcessPath;
        // The relative sync path is joined to the base directory by plain string concatenation and
        // then normalized by GetFullPath. The executable name is appended last.
        var executablePath = _path.GetFullPath(commonDirectory + relativePath);

        var result = Path.Combine(executablePath, _appService.SyncProcessName);
        return result;
    }
}
