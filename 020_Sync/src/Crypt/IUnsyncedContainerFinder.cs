/*
 * Declares finding file system entries for unsynced crypt containers, given a start path and a
 * downloads path.
 */
using System.Collections.Generic;
using Core.Models;

namespace Sync.Crypt;

public interface IUnsyncedContainerFinder
{
    List<FileSystemEntry> GetUnsyncedCryptContainers(string startPath, string downloadsPath);
}
