/*
 * Fetches backup-related JSON documents as raw strings, and every call takes a cancellation token.
 * The backup and files documents come in two forms: one without an id and one for an explicit
 * backup id. Contacts, calendars and media always need a backup id.
 */
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore.Downloading
{
    public interface IJsonDownloader
    {
        Task<string> DownloadBackupJson(System.Threading.CancellationToken cancellationToken);

        Task<string> DownloadBackupJsonByBackupId(System.Threading.CancellationToken cancellationToken, string backupId);

        Task<string> DownloadFilesJson(System.Threading.CancellationToken cancellationToken);

        Task<string> DownloadFilesJsonByBackupId(System.Threading.CancellationToken cancellationToken, string backupId);

        Task<string> DownloadContactsJson(System.Threading.CancellationToken cancellationToken, string backupId);

        Task<string> DownloadCalendarsJson(System.Threading.CancellationToken cancellationToken, string backupId);

        /// <summary>
        /// Media JSON is requested per MediaType, so images, videos and audio each need their own
        /// call.
        /// </summary>
        Task<string> DownloadMediaJsonByBackupId(System.Threading.CancellationToken cancellationToken, string backupId, MediaType mediaType);
    }
}
