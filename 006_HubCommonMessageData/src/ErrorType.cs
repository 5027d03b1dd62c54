namespace Hub.Common.MessageData
{
    /// <summary>
    /// Errors of the crypt key actions; the UI gets their names.
    /// </summary>
    public enum ErrorType
    {
        PasswordDoesNotMatch,
        PasswordEmpty,
        SyncCouldNotBeDisabled
    }
}
