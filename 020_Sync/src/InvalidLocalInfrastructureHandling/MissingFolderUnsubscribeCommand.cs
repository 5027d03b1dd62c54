/*
 * Unsubscribes folders that were found missing on disk. When at least one member is given, it
 * tells the app that selective sync is active. It then adjusts each member in the local member
 * table first and in the subscription table second. The subscription step drops subscriptions
 * whose local member no longer exists, and it depends on the descendants that the local step has
 * already deleted.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Sync.IPC;
using Common.Logging;

namespace Sync.InvalidLocalInfrastructureHandling;

public class MissingFolderUnsubscribeCommand : IMissingFolderUnsubscribeCommand
{
    private readonly IAdjustLocalMemberTableForMissingFolder _adjustLocalMemberTableForMissingFolder;
    private readonly IAdjustSubscriptionTableForMissingFolder _adjustSubscriptionTableFormMissingFolder;
    private readonly ILogger _logger;
    private readonly ISyncToAppCommunicator _syncToAppCommunicator;

    public MissingFolderUnsubscribeCommand(ISyncToAppCommunicator syncToAppCommunicator, IAdjustLocalMemberTableForMissingFolder adjustLocalMemberTableForMissingFolder, IAdjustSubscriptionTableForMissingFolder adjustSubscriptionTableFormMissingFolder,ILogger logger)
    {
        _syncToAppCommunicator = syncToAppCommunicator;
        _adjustLocalMemberTableForMissingFolder = adjustLocalMemberTableForMissingFolder;
        _adjustSubscriptionTableFormMissingFolder = adjustSubscriptionTableFormMissingFolder;
        _logger = logger;
    }

    public void Execute(List<IReadonlyLocalMember> deletedMembers)
    {
        // An empty list triggers neither the app notification nor any table change; a null list
        // throws from Any.
        if (UsecaseIsValid(deletedMembers))
        {
            // The app is notified before any table is changed.
            _syncToAppCommunicator.SetSelectiveSyncActive();
            RemoveLocallyDeletedMemberFromSync(deletedMembers);
        }
    }

    private bool UsecaseIsValid(List<IReadonlyLocalMember> deletedMembers)
    {
        return deletedMembers.Any();
    }

    private void RemoveLocallyDeletedMemberFromSync(IEnumerable<IReadonlyLocalMember> deletedTeamfolderMember)
    {
        // The adjusters need the writable type, so an element that is not a LocalMember makes Cast
        // throw InvalidCastException.
        foreach (var localMember in deletedTeamfolderMember.Cast<LocalMember>())
        {
            _adjustLocalMemberTableForMissingFolder.Adjust(localMember);
            _adjustSubscriptionTableFormMissingFolder.Adjust(localMember);
            _logger.Info($"Execute MissingFolderHandling for {localMember.Name}");
        }
    }
}
