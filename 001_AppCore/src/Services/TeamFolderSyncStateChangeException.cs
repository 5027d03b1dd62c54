/*
 * Exception for a failed team folder sync state change, optionally carrying a reason string
 * besides the message; only the message-and-reason constructor sets Reason, so it is null
 * otherwise.
 */
using System;
using System.Runtime.Serialization;

namespace App.Core.Services;

[Serializable]
public class TeamFolderSyncStateChangeException : Exception
{
	public string? Reason { get; }

	public TeamFolderSyncStateChangeException(
		string message,
		Exception exception
	)
		: base(message, exception) {}

	public TeamFolderSyncStateChangeException(string message)
		: base(message) {}

	public TeamFolderSyncStateChangeException(string message, string? reason)
		: base(message)
	{
		this.Reason = reason;
	}

	public TeamFolderSyncStateChangeException() {}

	/// <summary>
	/// Used by runtime serialization to rebuild the exception from stored data.
	/// </summary>
	protected TeamFolderSyncStateChangeException(
		SerializationInfo serializationInfo,
		StreamingContext streamingContext
	)
		: base(serializationInfo, streamingContext) {}
}
