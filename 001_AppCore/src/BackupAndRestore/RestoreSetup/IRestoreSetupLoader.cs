/*
 * Loads what a restore setup needs from one backup: the file list, plus the image, video, audio,
 * calendar and contact restore items, with every call cancellable.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore.RestoreSetup
{
    public interface IRestoreSetupLoader
    {
        /// <summary>
        /// Only the file list comes back as the Files model; every other member returns a list of
        /// restore items.
        /// </summary>
        Task<Files> GetFiles(Backup backup, CancellationToken ct);

        Task<IList<RestoreItem>> GetImages(Backup backup, CancellationToken ct);

        Task<IList<RestoreItem>> GetVideos(Backup backup, CancellationToken ct);

        Task<IList<RestoreItem>> GetAudios(Backup backup, CancellationToken ct);

        Task<IList<RestoreItem>> GetCalendars(Backup backup, CancellationToken ct);

        Task<IList<RestoreItem>> GetContacts(Backup backup, CancellationToken ct);
    }
}
