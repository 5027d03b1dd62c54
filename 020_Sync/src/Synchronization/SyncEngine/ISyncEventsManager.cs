/*
 * Carries sync progress and state notifications, each event paired with a Raise method. Four
 * parameterless Action events mark the transfer phases: uploading, downloading, no data transfer
 * and presync. Four delegates carry byte counts for downloaded or uploaded chunks and for the
 * total bytes still to sync. RegisterEvents and UnregisterEvents attach and detach the
 * subscribers.
 */
using Core.Services;
using System;

namespace Sync.Synchronization.SyncEngine
{
    /// <summary>
    /// The per-chunk delegates carry signed long byte counts, while the total delegates below use
    /// ulong.
    /// </summary>
    public delegate void OnChunkDownloaded(long downloadedBytes);
    public delegate void OnChunkUploaded(long transmittedBytes);
    public delegate void OnTotalDownSyncBytesChanged(ulong bytesToDownload);
    public delegate void OnTotalUpSyncBytesChanged(ulong bytesToUpload);

    public interface ISyncEventManager
    {
        event Action SyncUploading;
        void RaiseSyncUploading();

        event Action SyncDownloading;
        void RaiseSyncDownloading();

        event Action SyncNoDataTransfer;
        void RaiseSyncNoDataTransfer();

        event Action SyncPresync;
        void RaiseSyncPresync();

        event OnChunkDownloaded OnChunkDownloadedEvent;
        void RaiseChunkDownloadedEvent(long downloadedBytes);

        event OnChunkUploaded OnChunkUploadedEvent;
        void RaiseChunkUploadedEvent(int transmittedBytes);

        event OnTotalDownSyncBytesChanged OnTotalDownSyncBytesChangedEvent;
        void RaiseTotalDownSyncBytesChanged(ulong bytes);

        event OnTotalUpSyncBytesChanged OnTotalUpSyncBytesChangedEvent;
        void RaiseTotalUpSyncBytesChanged(ulong bytes);

        /// <summary>
        /// Register the subscribers
        /// </summary>
        void RegisterEvents();

        /// <summary>
        /// Remove the subscribers
        /// </summary>
        void UnregisterEvents();
    }
}
