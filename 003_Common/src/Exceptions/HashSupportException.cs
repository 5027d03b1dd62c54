using System;

namespace Common.Exceptions
{
    /// <summary>
    /// The account's storage does not support the content hashes the sync relies on.
    /// </summary>
    [Serializable()]
    public class HashSupportException : Exception
    {
    }
}
