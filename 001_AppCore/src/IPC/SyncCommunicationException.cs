/*
 * Exception type carrying only a message, serializable so instances can be rebuilt from
 * serialization data.
 */
using System;
using System.Runtime.Serialization;

namespace App.Core.IPC
{
	[Serializable]
	public class SyncCommunicationException : Exception
	{
		public SyncCommunicationException(String message)
			: base(message)
		{
		}

		/// <summary>
		/// Rebuilds the exception from serialized state and is used when deserializing it.
		/// </summary>
		protected SyncCommunicationException(SerializationInfo serializationInfo, StreamingContext streamingContext)
			: base(serializationInfo, streamingContext)
		{
		}
	}
}
