/*
 * Downloads backup data as typed models rather than raw JSON, and every call is cancellable. The
 * backup and its file list can be fetched either without an id or for a given backup id. Contacts
 * and calendars take a whole Backup and come back in the common model. Media items are still
 * returned as a string keyed by backup id and media type.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Contacts.Common;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore.Downloading
{
    public interface IModelDownloader
    {
        Task<Backup> DownloadBackup(System.Threading.CancellationToken cancellationToken);

        Task<Files> DownloadFiles(System.Threading.CancellationToken cancellationToken);

        Task<Backup> DownloadBackupById(System.Threading.CancellationToken cancellationToken, string backupId);

        Task<Files> DownloadFilesByBackupId(System.Threading.CancellationToken cancellationToken, string backupId);

        Task<CommonContacts> DownloadContacts(System.Threading.CancellationToken cancellationToken, Backup backup);

        Task<CommonCalendars> DownloadCalendars(System.Threading.CancellationToken cancellationToken, Backup backup);

        Task<string> DownloadMediaItemsByBackupId(System.Threading.CancellationToken cancellationToken, string backupId, MediaType mediaType);
    }
}
