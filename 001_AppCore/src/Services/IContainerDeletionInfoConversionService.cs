/*
 * Produces ContainerDeletionInfo lists from two sources: local member entries or plain folder path
 * strings.
 */
using Common.DB.Models;
using Core.Models;

namespace App.Core.Services
{
    public interface IContainerDeletionInfoConversionService
    {
        List<ContainerDeletionInfo> ConvertFromLocalMember(IEnumerable<IReadonlyLocalMember> localMembers);
        List<ContainerDeletionInfo> ConvertFromFolderPath(IEnumerable<string> folderPaths);
    }
}
