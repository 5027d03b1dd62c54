/*
 * Forwards calls from the app to the sync process through the channel given to SetChannel,
 * wrapping each forwarded call in _wcfPipeConnectionErrorHandler.Wrap. Most methods also go
 * through Supervise, which logs entry and return under the public method's name. Many are wrapped
 * once more in CatchIpcCommunicationErrors, which logs an IpcCommunicationException as a warning
 * and swallows it. IsConnectionEstablished is the shared state: SetChannel sets it, Close clears
 * it, WaitForPipeInitialization polls it and UpdateUserData checks it. Which wrappers a method has
 * decides whether a communication failure reaches its caller, becomes a default value, or is only
 * logged.
 */
using Common.Logging;
using Core.IPC;
using Core.Sync;
using System.Runtime.CompilerServices;

namespace App.Core.IPC;

public class AppToSyncCommunicator : IAppToSyncCommunicator, IAppToSyncCommunicationContract
{
    private readonly IWcfPipeConnectionErrorHandler _wcfPipeConnectionErrorHandler;
    private readonly ILogger _logger;
    /// <summary>
    /// Stays null until SetChannel runs. Only UpdateUserData checks IsConnectionEstablished before
    /// reading it, so SetChannel must come before any other forwarding method.
    /// </summary>
    private IAppToSyncCommunicationContract _communicationChannel;

    /// <summary>
    /// Sixty seconds is the upper bound that WaitForPipeInitialization blocks its caller.
    /// </summary>
    private const int PipeInitializationTimeoutInMilliseconds = 60000;

    /// <summary>
    /// Set only by SetChannel and cleared only by Close. Clearing it does not drop the stored
    /// channel.
    /// </summary>
    public bool IsConnectionEstablished { get; private set; }

    public AppToSyncCommunicator(IWcfPipeConnectionErrorHandler wcfPipeConnectionErrorHandler, ILogger logger)
    {
        _wcfPipeConnectionErrorHandler = wcfPipeConnectionErrorHandler;
        _logger = logger;
    }

    /// <summary>
    /// Setting the flag here is what releases a caller blocked in WaitForPipeInitialization on its
    /// next 100 ms poll.
    /// </summary>
    public void SetChannel(IAppToSyncCommunicationContract communicationChannel)
    {
        _communicationChannel = communicationChannel;
        IsConnectionEstablished = true;
    }

    /// <summary>
    /// Blocks the calling thread while a pool task polls the flag every 100 ms, for about 600 polls
    /// at most before Wait gives up after 60000 ms.
    /// </summary>
    public void WaitForPipeInitialization()
    {
        Task.Run(async () =>
        {
            while (IsConnectionEstablished == false)
                await Task.Delay(100);
        }).Wait(PipeInitializationTimeoutInMilliseconds);

        // This re-reads the flag instead of using Wait's return value. A channel set right at the
        // timeout therefore still counts as success.
        if (IsConnectionEstablished == false)
            throw new SyncCommunicationException("Pipe initialization timed out");
    }

    /// <summary>
    /// After this call UpdateUserData becomes a silent no-op. The other methods keep calling the
    /// stored channel.
    /// </summary>
    public void Close()
    {
        IsConnectionEstablished = false;
    }

    public void UpdateUserData()
    {
        // This is the only forwarding method that skips the call when no connection is
        // established, returning without logging.
        if (IsConnectionEstablished == false)
            return;

        // Wrap sits innermost, Supervise around it and the catch outermost. When Wrap throws
        // IpcCommunicationException, the "returned" log is skipped and a warning is logged
        // instead.
        CatchIpcCommunicationErrors(() => Supervise(() =>
            _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.UpdateUserData)));
    }

    public void ReloadUserKeyData()
    {
        CatchIpcCommunicationErrors(() => Supervise(() =>
            _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.ReloadUserKeyData)));
    }

    public void StartSync()
    {
        CatchIpcCommunicationErrors(() => Supervise(() =>
            _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.StartSync)));
    }

    public List<SyncErrorItem> GetErrorsToNotify()
    {
        try
        {
            // Logged through Supervise, but a communication failure is not logged as a warning
            // here.
            return Supervise(() =>
                _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.GetErrorsToNotify));
        }
        catch (IpcCommunicationException)
        {
            // On failure the caller gets an empty list, so it sees "no errors" instead of an
            // exception.
            return new List<SyncErrorItem>();
        }
    }

    public void SuspendSync()
    {
        // There is no catch here, so an IpcCommunicationException reaches the caller, unlike
        // ContinueSync and PauseSync.
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.SuspendSync));
    }

    public void ContinueSync()
    {
        CatchIpcCommunicationErrors(() => Supervise(() =>
            _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.ContinueSync)));
    }

    public bool DisableSync()
    {
        // Returns false both when the sync process answers false and when communication fails, so
        // callers cannot tell the two apart.
        return CatchIpcCommunicationErrors(() => Supervise(() =>
            _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.DisableSync)));
    }

    public void EnableSync()
    {
        CatchIpcCommunicationErrors(() => Supervise(() =>
            _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.EnableSync)));
    }

    /// <summary>
    /// Same remote call as EnableSync. A failure propagates, so callers that must react to a failed
    /// enable use this method.
    /// </summary>
    public void EnableSyncUnsafe()
    {
        // No error handling
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.EnableSync));
    }

    public void PauseSync()
    {
        CatchIpcCommunicationErrors(() => Supervise(() =>
            _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.PauseSync)));
    }

    public SyncTransferInfo GetSyncTransferInfo()
    {
        try
        {
            // Skips Supervise, so a successful call writes no Info log lines.
            return _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.GetSyncTransferInfo);
        }
        catch (IpcCommunicationException)
        {
            // On failure this returns a default-constructed SyncTransferInfo instead of throwing.
            return new SyncTransferInfo();
        }
    }

    public bool CanShowToSyncIcon(string path)
    {
        // The overlay icon queries skip Supervise, and on failure they return false, so a failed
        // query reads as "do not show".
        return CatchIpcCommunicationErrors(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.CanShowToSyncIcon(path)));
    }

    public bool CanShowToSyncIconForCrypt(string path)
    {
        return CatchIpcCommunicationErrors(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.CanShowToSyncIconForCrypt(path)));
    }

    public bool CanShowInSyncIcon(string path)
    {
        return CatchIpcCommunicationErrors(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.CanShowInSyncIcon(path)));
    }

    public bool CanShowInSyncIconForCrypt(string path)
    {
        return CatchIpcCommunicationErrors(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.CanShowInSyncIconForCrypt(path)));
    }

    public bool CanShowFailedIcon(string path)
    {
        return CatchIpcCommunicationErrors(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.CanShowFailedIcon(path)));
    }

    public bool CanShowFailedIconForCrypt(string path)
    {
        return CatchIpcCommunicationErrors(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.CanShowFailedIconForCrypt(path)));
    }

    public L2RPathMappingResult L2RPathMapping(string path)
    {
        // Logged but not caught: an IpcCommunicationException propagates to the caller.
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.L2RPathMapping(path)));
    }

    public bool IsCryptElement(string path)
    {
        return CatchIpcCommunicationErrors(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.IsCryptElement(path)));
    }

    public bool IsMemberFailed(string path)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.IsMemberFailed(path)));
    }

    public global::Core.Models.ShareMember GetShareMemberByPath(string path)
    {
        // Neither logged nor caught, so every exception from Wrap reaches the caller.
        return _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.GetShareMemberByPath(path));
    }

    public bool CanCreateCryptContainer(string folderPath)
    {
        return CatchIpcCommunicationErrors(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.CanCreateCryptContainer(folderPath)));
    }

    public bool CreateCryptDirectory(string cryptFolderParentPath, string cryptFolderName, bool openExplorer)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.CreateCryptDirectory(cryptFolderParentPath, cryptFolderName, openExplorer)));
    }

    public string GetLocalPathByLocalMemberId(long localMemberId)
    {
        // Neither logged nor caught, like GetShareMemberByPath.
        return _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.GetLocalPathByLocalMemberId(localMemberId));
    }

    public byte[] GetEncryptedBytesFor(long keyId)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.GetEncryptedBytesFor(keyId)));
    }

    public bool IsCameraUploadFolderSynched(string parentPid, string childName)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.IsCameraUploadFolderSynched(parentPid, childName)));
    }

    public void DeleteAllCryptMemberAndInvalidateParentChashes()
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.DeleteAllCryptMemberAndInvalidateParentChashes));
    }

    public string RetrieveOldName(string localPath)
    {
        try
        {
            return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.RetrieveOldName(localPath)));
        }
        catch (IpcCommunicationException)
        {
            // Do not distract the user with this, the name will be retrieved by other functions anyway
            return string.Empty;
        }
    }

    public void UpdateLuidsAfterCopy(Dictionary<long, string> idToNewLuid)
    {
        // The block body makes this lambda an Action, so the void overloads of Wrap and Supervise
        // are chosen.
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => { _communicationChannel.UpdateLuidsAfterCopy(idToNewLuid); }));
    }

    public SyncDataStoreIdRequestResponse FindLocalMemberIdByLuid(string oldLuid)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.FindLocalMemberIdByLuid(oldLuid)));
    }

    public void RebuildSyncDataStore()
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.RebuildSyncDataStore));
    }

    public List<global::Core.Models.SubscriptionInfo> PersistOnDemandMember(List<global::Core.Models.SubscriptionInfo> updatedSubscriptions)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.PersistOnDemandMember(updatedSubscriptions)));
    }

    public Common.Enumerations.SubscriptionType FindLocalMemberSubscriptionByPid(string pid)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.FindLocalMemberSubscriptionByPid(pid)));
    }

    public SyncDataStoreLocalChildrenByIdRequestResponse GetLocalChildrenById(long localMemberId)
    {
        try
        {
            // Not logged through Supervise.
            return _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.GetLocalChildrenById(localMemberId));
        }
        catch (IpcCommunicationException)
        {
            // The fallback holds an empty Members list rather than null, so callers can enumerate
            // it without a null check.
            return new SyncDataStoreLocalChildrenByIdRequestResponse { Members = new List<Common.DB.Models.LocalMember>() };
        }
    }

    public Common.DB.Models.Subscription GetByPid(string pid)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.GetByPid(pid)));
    }

    public Common.DB.Models.Subscription GetByLocalMemberId(long localMemberId)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.GetByLocalMemberId(localMemberId)));
    }

    public SyncDataStoreLocalMemberByIdRequestResponse GetLocalMemberById(long localMemberId)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.GetLocalMemberById(localMemberId)));
    }

    public SyncDataStoreLocalMemberByPidRequestResponse GetLocalMemberByPid(string localMemberPid)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.GetLocalMemberByPid(localMemberPid)));
    }

    public List<global::Core.Models.ContainerDeletionInfo> GetUnsyncedCryptContainerInfo()
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.GetUnsyncedCryptContainerInfo));
    }

    public void DisposeSyncDb()
    {
        // Failures are logged as warnings and swallowed, so disposal never throws from here.
        CatchIpcCommunicationErrors(() => Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_communicationChannel.DisposeSyncDb)));
    }

    public void UninitializeMultifolderSds(string luid)
    {
        CatchIpcCommunicationErrors(() => Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => { _communicationChannel.UninitializeMultifolderSds(luid); })));
    }

    public void InitializeMultifolderSds(string luid, Common.DB.Models.ApiMember apiMember)
    {
        CatchIpcCommunicationErrors(() => Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => { _communicationChannel.InitializeMultifolderSds(luid, apiMember); })));
    }

    public void InvalidateRootCHash()
    {
        CatchIpcCommunicationErrors(() => Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => { _communicationChannel.InvalidateRootCHash(); })));
    }

    public bool HasLocalMainRoot()
    {
        // Returns false both when there is no main root and when communication fails.
        return CatchIpcCommunicationErrors(() => Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.HasLocalMainRoot())));
    }

    public SyncDataStoreLocalRootRequestResponse MainStoreLocalRoot()
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.MainStoreLocalRoot()));
    }

    public SyncDataStoreLocalChildrenWithPathByIdRequestResponse MainStoreLocalChildDirectoriesById(long parentId)
    {
        // Neither logged nor caught, so an IpcCommunicationException reaches the caller.
        return _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.MainStoreLocalChildDirectoriesById(parentId));
    }

    public long GetMultifolderSize(string luid)
    {
        // Neither logged nor caught; a communication failure throws instead of returning a size.
        return _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.GetMultifolderSize(luid));
    }

    public void InitializeMultifolder()
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => { _communicationChannel.InitializeMultifolder(); }));
    }

    public string GetSafetyFolderPath(string folderPath)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.GetSafetyFolderPath(folderPath)));
    }

    public bool HasUnsyncedChanges(string folderPath)
    {
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _communicationChannel.HasUnsyncedChanges(folderPath)));
    }

    /// <summary>
    /// The compiler picks this overload for void lambdas. The action's effect is skipped and only a
    /// warning is logged.
    /// </summary>
    private void CatchIpcCommunicationErrors(Action action)
    {
        try
        {
            action();
        }
        catch (IpcCommunicationException exception)
        {
            _logger.Warn("Error while ipc communication", exception);
        }
    }

    /// <summary>
    /// Used for the bool-returning queries, where false stands in for the answer on failure.
    /// Non-bool methods catch the exception themselves instead.
    /// </summary>
    private bool CatchIpcCommunicationErrors(Func<bool> func)
    {
        try
        {
            return func();
        }
        catch (IpcCommunicationException exception)
        {
            _logger.Warn("Error while ipc communication", exception);
            return false;
        }
    }

    /// <summary>
    /// CallerMemberName resolves to the enclosing public method even when Supervise is called
    /// inside a lambda, giving log lines such as "StartSync called" and "StartSync returned".
    /// </summary>
    private void Supervise(Action action, [CallerMemberName] string callerMemberName = null)
    {
        _logger.Info($"{callerMemberName} called");
        action();
        // Written only when the action returns normally. After an exception only the "called" line
        // is in the log.
        _logger.Info($"{callerMemberName} returned");
    }

    private T Supervise<T>(Func<T> func, [CallerMemberName] string callerMemberName = null)
    {
        _logger.Info($"{callerMemberName} called");
        T value = func();
        _logger.Info($"{callerMemberName} returned");
        // The value is captured before the second log line so that the "returned" entry is written
        // first.
        return value;
    }
}
