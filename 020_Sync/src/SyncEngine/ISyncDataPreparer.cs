/*
 * Prepares sync data for a root path, taking a cancellation token.
 */
using System.Threading;

namespace Sync.SyncEngine;

public interface ISyncDataPreparer
{
    void Run(string rootPath, CancellationToken token);
}
