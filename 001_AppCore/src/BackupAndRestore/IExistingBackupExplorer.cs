/*
 * Fetches the backups that exist as a list, cancellable by token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore;

public interface IExistingBackupExplorer
{
    Task<IList<Backup>> GetExistingBackups(CancellationToken token);
}
