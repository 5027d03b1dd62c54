/*
 * Exception that carries a caller-supplied message and the causing exception, and can be
 * serialized through its protected serialization constructor.
 */
namespace App.Core.BackupAndRestore
{
	#region Using X::

	using System;
	using System.Runtime.Serialization;

	#endregion

	[Serializable]
	public class BackupException : Exception
	{
		#region Constructors::

		/// <summary>
		/// Both arguments are required here, unlike the optional message in the deletion exception.
		/// </summary>
		public BackupException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected BackupException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
		{
		}

		#endregion
	}
}
