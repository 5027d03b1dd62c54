using System;

namespace App.Core
{
    /// <summary>
    /// Signing in failed: the API could not be reached and no user is cached, or the refresh token
    /// could not be had.
    /// </summary>
    [Serializable]
    public class LoginFailedException : Exception
    {
        public LoginFailedException() : base("Login failed.")
        {
        }

        public LoginFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
