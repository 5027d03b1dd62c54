/*
 * Exception for a failed ApiMember persist that keeps the inner exception and the member's
 * ToFullString text in Data.
 */
using Common.Extensions;
using System;
using System.Runtime.Serialization;

namespace Sync.Crypt
{
    [Serializable]
    public sealed class PersistenceFailedException : Exception
    {
        /// <summary>
        /// The message is left empty, so details come only from the inner exception and the Data
        /// entry.
        /// </summary>
        public PersistenceFailedException(Exception inner, Common.DB.Models.ApiMember apiMemberToPersist) : base(string.Empty, inner)
        {
            Data["apiMemberToPersist"] = apiMemberToPersist.ToFullString();
        }

        /// <summary>
        /// Rebuilds the exception during deserialization; private is enough because the class is
        /// sealed.
        /// </summary>
        private PersistenceFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }
}
