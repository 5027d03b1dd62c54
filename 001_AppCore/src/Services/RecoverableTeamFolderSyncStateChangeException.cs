/*
 * Extends the team folder sync state change exception with two read-only values, a folder move
 * state and a continuation, which the public constructor sets alongside the base message and
 * reason.
 */
using System;
using System.Runtime.Serialization;
using Common.Enumerations;

namespace App.Core.Services;

[Serializable]
public class RecoverableTeamFolderSyncStateChangeException
    : TeamFolderSyncStateChangeException
{
    public SyncFolderMoveState SyncFolderMoveState { get; }

    public IChangeTeamFolderStateContinuation Continuation { get; }

    /// <summary>
    /// Message and reason go to the base constructor, and the other two arguments are stored as
    /// given, with no null checks.
    /// </summary>
    public RecoverableTeamFolderSyncStateChangeException(string message, SyncFolderMoveState syncFolderMoveState, IChangeTeamFolderStateContinuation continuation, string reason)
        : base(message, reason)
    {
        SyncFolderMoveState = syncFolderMoveState;
        Continuation = continuation;
    }

    /// <summary>
    /// The runtime calls this when rebuilding the exception from serialized data.
    /// </summary>
    protected RecoverableTeamFolderSyncStateChangeException(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }
}
