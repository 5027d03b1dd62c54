/*
 * Gives every sync state a default answer to each trigger of the state machine: return SelfState,
 * so the machine stays where it is. Subclasses set SelfState in their constructor and override
 * only the triggers they act on, returning the state to move to.
 */
using System;
using Core.Sync;
using Sync.Infrastructure;

namespace Sync.SyncEngine
{
    public abstract class BaseState : IState
    {
        /// <summary>
        /// Set by each subclass constructor. Until then it holds the enum default, which every
        /// default handler would return.
        /// </summary>
        protected SyncState SelfState;
        /// <summary>
        /// Assigned from outside. States that create a session write Machine.Session, so this must
        /// be set before such a trigger runs.
        /// </summary>
        public ISyncStateMachine Machine { get; set; }

        public virtual SyncState Cancel()
        {
            return SelfState;
        }

        public virtual SyncState Pause()
        {
            return SelfState;
        }

        public virtual SyncState Start()
        {
            return SelfState;
        }

        public virtual SyncState Continue()
        {
            return SelfState;
        }

        public virtual SyncState Suspend()
        {
            return SelfState;
        }

        public virtual SyncState Enable()
        {
            return SelfState;
        }

        public virtual SyncState Disable()
        {
            return SelfState;
        }

        public virtual SyncState RunAgain()
        {
            return SelfState;
        }

        public virtual SyncState OnWebsocketConnectionErrorOccurred()
        {
            return SelfState;
        }

        public virtual SyncState OnDoorBellMessageReceived()
        {
            return SelfState;
        }

        public virtual SyncState OnFilesystemChanged()
        {
            return SelfState;
        }

        public virtual SyncState OnUserPermissionsChanged()
        {
            return SelfState;
        }

        public virtual SyncState OnReconnect()
        {
            return SelfState;
        }

        public virtual SyncState OnSyncRunCompleted()
        {
            return SelfState;
        }

        public virtual SyncState OnSyncRunFailed(Exception e)
        {
            return SelfState;
        }

        public virtual SyncState OnServicesStopped()
        {
            return SelfState;
        }
    }
}
