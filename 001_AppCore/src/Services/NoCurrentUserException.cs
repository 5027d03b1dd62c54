using System;

namespace App.Core.Services
{
    /// <summary>
    /// Nobody is signed in, so there is no current user to read or update.
    /// </summary>
    [Serializable]
    public class NoCurrentUserException : Exception
    {
        public NoCurrentUserException() : base("No user is signed in.")
        {
        }
    }
}
