/*
 * Forwards each reported upload value first as a chunk-uploaded sync event and then to any
 * ProgressChanged subscribers; with no subscribers, only the event manager is notified.
 */
using System;
using Core.Services;
using Sync.Synchronization.SyncEngine;

namespace Sync.Services
{
    public class SyncUploadProgress : ISyncUploadProgress
    {
        private readonly ISyncEventManager _syncEventManager;

        public SyncUploadProgress(ISyncEventManager syncEventManager)
        {
            _syncEventManager = syncEventManager;
        }

        public void Report(int value)
        {
            _syncEventManager.RaiseChunkUploadedEvent(value);
            ProgressChanged?.Invoke(this, value);
        }

        public event EventHandler<int> ProgressChanged;
    }
}
