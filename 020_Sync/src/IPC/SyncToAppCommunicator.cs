/*
 * Forwards sync-side events and requests to the app over the channel passed to SetChannel. Each
 * public method calls the same-named operation on that channel inside the pipe connection error
 * handler's Wrap. Most methods also go through Supervise, which writes a "called" and a "returned"
 * log line around the forwarded call. SetChannel must run before any other method, because every
 * forwarding method dereferences the channel field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Common.IoC;
using Common.Logging;
using Core.IPC;
using Core.Sync;

namespace Sync.IPC;

public class SyncToAppCommunicator : ISyncToAppCommunicator, ISyncToAppCommunicationContract
{
    private readonly ILogger _logger;
    private readonly IWcfPipeConnectionErrorHandler _wcfPipeConnectionErrorHandler;
    /// <summary>
    /// Null until SetChannel runs; a later SetChannel replaces it, and each forwarding call uses
    /// whatever channel is set when its lambda executes.
    /// </summary>
    private ISyncToAppCommunicationContract _syncToAppCommunicationContract;

    public SyncToAppCommunicator(IWcfPipeConnectionErrorHandler wcfPipeConnectionErrorHandler, ILogger logger)
    {
        _wcfPipeConnectionErrorHandler = wcfPipeConnectionErrorHandler;
        _logger = logger;
    }

    public void SetChannel(ISyncToAppCommunicationContract syncToAppCommunicationContract)
    {
        _syncToAppCommunicationContract = syncToAppCommunicationContract;
    }

    public void StartAppToSyncClient(int port)
    {
        // The inner lambda reads the channel field only when Wrap invokes it, so the channel in
        // effect at that moment is used.
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _syncToAppCommunicationContract.StartAppToSyncClient(port)));
    }

    public bool UpdateAllUsersSpaceInformation()
    {
        // This is the only call with a result; the generic Supervise passes the value that Wrap
        // returns back to the caller unchanged.
        return Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _syncToAppCommunicationContract.UpdateAllUsersSpaceInformation()));
    }

    public void PushSyncStateInformationToApp(SyncStateInformation oldState, SyncStateInformation nextState)
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _syncToAppCommunicationContract.PushSyncStateInformationToApp(oldState, nextState)));
    }

    public void OnRaiseLogout(string message)
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _syncToAppCommunicationContract.OnRaiseLogout(message)));
    }

    public void OnRaiseSslUntrustedError()
    {
        // The method group binds the current channel only when the outer lambda runs inside
        // Supervise, so the "called" line is logged before the channel is touched.
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_syncToAppCommunicationContract.OnRaiseSslUntrustedError));
    }

    public void OnRaiseNoInternetConnectionEvent()
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_syncToAppCommunicationContract.OnRaiseNoInternetConnectionEvent));
    }

    public void OnRaiseApiNotAvailableEvent()
    {
        // This call bypasses Supervise, so no "called" or "returned" log lines are written for it.
        _wcfPipeConnectionErrorHandler.Wrap(_syncToAppCommunicationContract.OnRaiseApiNotAvailableEvent);
    }

    public void OnRaiseShowFailedToAddMountingPoint()
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_syncToAppCommunicationContract.OnRaiseShowFailedToAddMountingPoint));
    }

    public void RenewAccessToken(DateTime previousAccessTokenExpirationTime)
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _syncToAppCommunicationContract.RenewAccessToken(previousAccessTokenExpirationTime)));
    }

    public void NotifyUserCannotDeleteTeamFolderLocally()
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_syncToAppCommunicationContract.NotifyUserCannotDeleteTeamFolderLocally));
    }

    public void Restart()
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_syncToAppCommunicationContract.Restart));
    }

    public void NotifyUserMustNotDeleteSyncFolder()
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_syncToAppCommunicationContract.NotifyUserMustNotDeleteSyncFolder));
    }

    public void SetSelectiveSyncActive()
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(_syncToAppCommunicationContract.SetSelectiveSyncActive));
    }

    public void UnlockSingleMultifolder(string folderPath)
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _syncToAppCommunicationContract.UnlockSingleMultifolder(folderPath)));
    }

    public void RemoveSingleMultifolder(string folderPath)
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _syncToAppCommunicationContract.RemoveSingleMultifolder(folderPath)));
    }

    public void RemoveMultipleMultifolder(List<string> folderPaths)
    {
        Supervise(() => _wcfPipeConnectionErrorHandler.Wrap(() => _syncToAppCommunicationContract.RemoveMultipleMultifolder(folderPaths)));
    }

    /// <summary>
    /// CallerMemberName supplies the public method's name; for example, Restart logs "Restart
    /// called" and then "Restart returned". If the action throws, the "returned" line is never
    /// written, so a lone "called" line marks a call that did not finish normally.
    /// </summary>
    private void Supervise(System.Action action, [CallerMemberName] string callerMemberName = null)
    {
        _logger.Info($"{callerMemberName} called");
        action();
        _logger.Info($"{callerMemberName} returned");
    }

    /// <summary>
    /// Same logging as the void overload; the result is captured between the two log lines and then
    /// returned.
    /// </summary>
    private T Supervise<T>(Func<T> func, [CallerMemberName] string callerMemberName = null)
    {
        _logger.Info($"{callerMemberName} called");
        var returnedValue = func();
        _logger.Info($"{callerMemberName} returned");
        return returnedValue;
    }
}
