/*
 * Forwards each reported value first to the sync event manager as a chunk-downloaded event, then
 * to ProgressChanged subscribers. With no subscribers, only the event manager is notified.
 */
using System;
using Core.Services;
using Sync.Synchronization.SyncEngine;

namespace Sync.Services
{
    public class SyncDownloadProgress : ISyncDownloadProgress
    {
        private readonly ISyncEventManager _syncEventManager;

        public SyncDownloadProgress(ISyncEventManager syncEventManager)
        {
            _syncEventManager = syncEventManager;
        }

        public void Report(int value)
        {
            _syncEventManager.RaiseChunkDownloadedEvent(value);
            ProgressChanged?.Invoke(this, value);
        }

        public event EventHandler<int> ProgressChanged;
    }
}
