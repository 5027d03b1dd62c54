using System;
using Common.Infrastructure;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    /// <summary>
    /// Raised when a run completes.
    /// </summary>
    public delegate void OnSyncRunCompleted();

    /// <summary>
    /// Raised with the exception when a run fails.
    /// </summary>
    public delegate void OnSyncRunFailed(Exception e);

    /// <summary>
    /// Implementers perform a synchronization run.
    /// </summary>
    public interface ISyncRun
    {
        /// <summary>
        /// The current Sync run session
        /// </summary>
        ISyncSession SyncSession { get; set; }

        /// <summary>
        /// Flag whether the current user changed (acl change!)
        /// </summary>
        bool UserAclChanged { get; set; }

        /// <summary>
        /// An event fired when the sync run is completed.
        /// </summary>
        event OnSyncRunCompleted SyncRunCompleted;

        /// <summary>
        /// An event fired when the sync run failed.
        /// </summary>
        event OnSyncRunFailed SyncRunFailed;

        /// <summary>
        /// Start sync run.
        /// </summary>
        void Start();

        /// <summary>
        /// Cancel the sync run.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Called with the new total of bytes to download.
        /// </summary>
        void OnTotalDownSyncBytesChanged(ulong bytesToDownload);

        /// <summary>
        /// Called with the new total of bytes to upload.
        /// </summary>
        void OnTotalUpSyncBytesChanged(ulong bytesToUpload);

        /// <summary>
        /// Called with the size of each downloaded chunk.
        /// </summary>
        void OnChunkDownloaded(long downloadedBytes);

        /// <summary>
        /// Called with the size of each uploaded chunk.
        /// </summary>
        void OnChunkUploaded(long uploadedBytes);
    }
}
