/*
 * Returns the root paths of drives as a sequence.
 */
using System.Collections.Generic;

namespace App.Core.BackupAndRestore
{
    public interface IRootPathCollector
    {
        IEnumerable<string> GetDriveRootPaths();
    }
}
