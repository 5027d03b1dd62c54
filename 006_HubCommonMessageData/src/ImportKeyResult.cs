namespace Hub.Common.MessageData
{
    /// <summary>
    /// Outcome of importing a crypt key; Error holds an ImportKeyError name.
    /// </summary>
    public class ImportKeyResult : IHubMessageData
    {
        public bool Success { get; set; }
        public string Error { get; set; }

        public enum ImportKeyError
        {
            NoError,
            NoConnectionToSync,
            PathInvalid,
            PasswordEmpty,
            PasswordInvalid,
            Unknown
        }
    }
}
