/*
 * Exception that wraps another exception under a deletion-failure message, and can be serialized
 * through its protected serialization constructor.
 */
namespace App.Core.BackupAndRestore
{
	#region Using X::

	using System;
	using System.Runtime.Serialization;

	#endregion

	[Serializable]
	public class BackupDeletionException : Exception
	{
		#region Constructors::

		/// <summary>
		/// The message is optional and comes after innerException, because C# requires optional
		/// parameters to come last.
		/// </summary>
		public BackupDeletionException(Exception innerException, string message = "Deletion failed. See InnerException for more Information.") : base(message, innerException)
		{
		}

		protected BackupDeletionException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
		{
		}

		#endregion
	}
}
