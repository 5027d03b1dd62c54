/*
 * Acts as the central point for sync events. Each Raise method invokes its event only if there are
 * subscribers and does nothing otherwise. Handlers run on the caller's thread, and an exception
 * they throw reaches the caller. RegisterEvents connects the four byte and chunk events to an
 * ISyncRun resolved from the IoC container and forwards state-machine changes to the app.
 * UnregisterEvents removes the same handlers, so the two calls are meant to be paired; registering
 * twice attaches every handler twice.
 */
using System;
using Common.IoC;
using Core.Sync;
using Sync.IPC;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    public class SyncEventManager : ISyncEventManager
    {
        public event Action SyncUploading;
        public void RaiseSyncUploading()
        {
            // The null-conditional call reads the delegate once, so an unsubscribe between the
            // check and the call cannot cause a NullReferenceException.
            SyncUploading?.Invoke();
        }

        public event Action SyncDownloading;
        public void RaiseSyncDownloading()
        {
            SyncDownloading?.Invoke();
        }

        public event Action SyncNoDataTransfer;
        public void RaiseSyncNoDataTransfer()
        {
            SyncNoDataTransfer?.Invoke();
        }

        public event OnTotalUpSyncBytesChanged OnTotalUpSyncBytesChangedEvent;
        public void RaiseTotalUpSyncBytesChanged(ulong bytes)
        {
            OnTotalUpSyncBytesChangedEvent?.Invoke(bytes);
        }        
        
        public event OnTotalDownSyncBytesChanged OnTotalDownSyncBytesChangedEvent;
        public void RaiseTotalDownSyncBytesChanged(ulong bytes)
        {
            OnTotalDownSyncBytesChangedEvent?.Invoke(bytes);
        }

        public event OnChunkUploaded OnChunkUploadedEvent;
        public void RaiseChunkUploadedEvent(int transmittedBytes)
        {
            OnChunkUploadedEvent?.Invoke(transmittedBytes);
        } 
        
        public event Action SyncPresync;
        public void RaiseSyncPresync()
        {
            SyncPresync?.Invoke();
        }

        public event OnChunkDownloaded OnChunkDownloadedEvent;
        public void RaiseChunkDownloadedEvent(long downloadedBytes)
        {
            OnChunkDownloadedEvent?.Invoke(downloadedBytes);
        }

        public void RegisterEvents()
        {
            // The handlers are bound to the resolved instance, so UnregisterEvents detaches them
            // only if the container returns that same ISyncRun again.
            var syncRun = IoCContainer.Resolve<ISyncRun>();
            OnChunkUploadedEvent += syncRun.OnChunkUploaded;
            OnChunkDownloadedEvent += syncRun.OnChunkDownloaded;
            OnTotalUpSyncBytesChangedEvent += syncRun.OnTotalUpSyncBytesChanged;
            OnTotalDownSyncBytesChangedEvent += syncRun.OnTotalDownSyncBytesChanged;
            // Only a static method is attached, so the state machine keeps no reference to this
            // manager.
            IoCContainer.Resolve<ISyncStateMachine>().SyncStateChanged += PushSyncStateInformationToApp;
        }

        public void UnregisterEvents()
        {
            var syncRun = IoCContainer.Resolve<ISyncRun>();
            OnChunkUploadedEvent -= syncRun.OnChunkUploaded;
            OnChunkDownloadedEvent -= syncRun.OnChunkDownloaded;
            OnTotalUpSyncBytesChangedEvent -= syncRun.OnTotalUpSyncBytesChanged;
            OnTotalDownSyncBytesChangedEvent -= syncRun.OnTotalDownSyncBytesChanged;
            IoCContainer.Resolve<ISyncStateMachine>().SyncStateChanged -= PushSyncStateInformationToApp;
        }

        private static void PushSyncStateInformationToApp(SyncStateInformation oldState, SyncStateInformation nextState)
        {
            // The communicator is resolved anew on every state change instead of being cached.
            IoCContainer.Resolve<ISyncToAppCommunicator>().PushSyncStateInformationToApp(oldState, nextState);
        }
    }
}
