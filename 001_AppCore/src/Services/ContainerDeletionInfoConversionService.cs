/*
 * Builds ContainerDeletionInfo lists from two sources. Local snapshot members get their paths from
 * the app-to-sync communicator one at a time, while plain folder paths are taken as folders.
 * Output order follows input order, and an empty input gives an empty list.
 */
using Core.Models;
using Common.DB.Models;
using System.Collections.Generic;
using App.Core.IPC;

namespace App.Core.Services;

public class ContainerDeletionInfoConversionService : IContainerDeletionInfoConversionService
{
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;

    public ContainerDeletionInfoConversionService(IAppToSyncCommunicator appToSyncCommunicator)
    {
        _appToSyncCommunicator = appToSyncCommunicator;
    }

    public List<ContainerDeletionInfo> ConvertFromLocalMember(IEnumerable<IReadonlyLocalMember> localMembers)
    {
        var containerDeletionInfos = new List<ContainerDeletionInfo>();

        foreach (var localMember in localMembers)
        {
            // There is one communicator call per member. Its result is stored as the path
            // unchanged, and the member's own IsFolder flag is kept.
            var result = _appToSyncCommunicator.GetLocalPathByLocalMemberId(localMember.Id);
            containerDeletionInfos.Add(new ContainerDeletionInfo { IsFolder = localMember.IsFolder, Path = result });
        }

        return containerDeletionInfos;
    }

    public List<ContainerDeletionInfo> ConvertFromFolderPath(IEnumerable<string> folderPaths)
    {
        var containerDeletionInfos = new List<ContainerDeletionInfo>();
        foreach (var folderPath in folderPaths)
        {
            // Every path is marked as a folder without checking the file system.
            containerDeletionInfos.Add(new ContainerDeletionInfo { IsFolder = true, Path = folderPath });
        }
        return containerDeletionInfos;
    }
}
