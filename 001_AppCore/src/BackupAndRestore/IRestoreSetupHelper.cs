/*
 * Gathers the restore items for one backup: media for a given media type, plus calendars and
 * contacts. Each is a cancellable task that returns a list.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IRestoreSetupHelper
    {
        Task<List<RestoreItem>> GetMediaItems(Backup backup, MediaType mediaType, CancellationToken ct);

        Task<List<RestoreItem>> GetCalendars(Backup backup, CancellationToken ct);

        Task<List<RestoreItem>> GetContacts(Backup backup, CancellationToken ct);
    }
}
