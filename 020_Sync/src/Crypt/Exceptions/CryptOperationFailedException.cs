/*
 * Wraps a failed crypt operation, pairing the usual message and inner exception with an
 * OperationExecutionError reason; the shorter public constructors chain into the three-argument
 * one, which sets Reason.
 */
using Common.Enumerations;
using System;
using System.Runtime.Serialization;

namespace Sync.Crypt.Exceptions
{
    [Serializable]
    public class CryptOperationFailedException : Exception
    {
        public CryptOperationFailedException(string message, Exception innerException, OperationExecutionError reason)
            :base(
                 message,
                 innerException
                 )
        {
            Reason = reason;
        }

        /// <summary>
        /// Chains with a null inner exception.
        /// </summary>
        public CryptOperationFailedException(string message, OperationExecutionError reason)
            : this(
                  message,
                  innerException: null,
                  reason
                  )
        { }

        /// <summary>
        /// Passes a null message, so the base Exception supplies its default text.
        /// </summary>
        public CryptOperationFailedException(OperationExecutionError reason)
            : this(
                  message: null,
                  innerException: null,
                  reason
                  )
        { }

        /// <summary>
        /// Rebuilds the base exception state from serialized data, which the Serializable attribute
        /// relies on.
        /// </summary>
        protected CryptOperationFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(
                  serializationInfo,
                  streamingContext
                  )
        { }

        /// <summary>
        /// Read-only; it is assigned only in the three-argument constructor.
        /// </summary>
        public OperationExecutionError Reason { get; }
    }
}
