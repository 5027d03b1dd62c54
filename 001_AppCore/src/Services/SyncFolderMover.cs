/*
 * Runs one layout change of the sync folder on disk. For the chosen direction a strategy is
 * resolved from the IoC container on each call. The root's ReadOnly attribute is cleared first,
 * the strategy then moves the folders, and the sync folder icon is created afterwards. If the
 * strategy throws, the icon step does not run.
 */
using Common.Adapter;
using Common.IoC;
using System.IO;

namespace App.Core.Services;

public class SyncFolderMover : ISyncFolderMover
{
    private readonly IDirectoryInfoFactory _directoryInfoFactory;
    private readonly ISyncFolderIconService _syncFolderIconService;

    public SyncFolderMover(IDirectoryInfoFactory directoryInfoFactory, ISyncFolderIconService syncFolderIconService)
    {
        _directoryInfoFactory = directoryInfoFactory;
        _syncFolderIconService = syncFolderIconService;
    }

    public void MoveToEnabledTeamFolderSyncStructure(ChangeTeamFolderStateContext stateContext)
    {
        var moveStrategy = IoCContainer.Resolve<ToEnabledTeamFolderSyncStructure>();
        Move(moveStrategy, stateContext);
    }

    public void MoveToDisabledTeamFolderSyncStructure(ChangeTeamFolderStateContext stateContext)
    {
        var moveStrategy = IoCContainer.Resolve<ToDisableTeamFolderSyncStructure>();
        Move(moveStrategy, stateContext);
    }

    private void Move(IMoveStrategy strategy, ChangeTeamFolderStateContext stateContext)
    {
        string syncFolderPath = stateContext.SyncFolderPath;

        RemoveReadOnlyAttributeFromSyncFolder(syncFolderPath);
        strategy.Move(stateContext);
        _syncFolderIconService.CreateSyncIconFolder(syncFolderPath);
    }

    private void RemoveReadOnlyAttributeFromSyncFolder(string syncFolderPath)
    {
        IDirectoryInfo syncFolder = _directoryInfoFactory.NewDirectoryInfo(syncFolderPath);
        // Only the ReadOnly bit is cleared; the other attributes are kept.
        syncFolder.Attributes &= ~FileAttributes.ReadOnly;
    }
}
