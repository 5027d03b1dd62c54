/*
 * Lists the media restore items of one media type for a backup id, as a cancellable task.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IRestoreItemListProviderStrategy
    {
        Task<List<RestoreItem>> GetMediaItems(string backupId, MediaType mediaType, CancellationToken ct);
    }
}
