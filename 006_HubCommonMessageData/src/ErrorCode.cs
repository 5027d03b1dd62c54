namespace Hub.Common.MessageData
{
    /// <summary>
    /// Errors of creating a crypt container; the UI gets their names.
    /// </summary>
    public enum ErrorCode
    {
        Unknown,
        PathTooLong
    }
}
