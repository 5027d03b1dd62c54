namespace Common.AppCredentialManagement
{
    /// <summary>
    /// Access to the stored database secrets and proxy login.
    /// </summary>
    public interface IAppCredentials
    {
        /// <summary>
        /// Raw password bytes for the user database.
        /// </summary>
        byte[] UserDbPassword { get; }

        byte[] UserDbSalt { get; }

        /// <summary>        
        /// Returns the username from the credential manager.
        /// </summary>
        string GetProxyUsername();

        /// <summary>
        /// Returns the password from the credential manager.
        /// Note: The credential manager API copies the password and totally erases it from memory.
        /// So this method can only return the password once.
        /// </summary>
        string GetProxyPassword();

        /// <summary>
        /// As we know, we must never write to the DB while we hold a write-lock (just to be safe).
        /// That's why we immediately copy credentials to the credential manager, and later save it
        /// to the database when no DB transactions are open.
        /// </summary>
        void SetProxyCredentials(string proxyUsername, string proxyPassword);
    }
}
