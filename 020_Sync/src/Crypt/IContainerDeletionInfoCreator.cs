/*
 * Declares building a list of ContainerDeletionInfo entries for one sync folder.
 */
using System.Collections.Generic;
using Core.Models;
using Core.Sync;

namespace Sync.Crypt;

public interface IContainerDeletionInfoCreator
{
    List<ContainerDeletionInfo> CreateUnsyncedContainerDeletionInfo(ISyncFolder syncFolder);
}
