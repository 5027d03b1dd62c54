namespace Hub.Common.MessageData
{
    /// <summary>
    /// Outcome of changing the crypt key password; Error holds a CryptKeyPasswordChangedError name.
    /// </summary>
    public class CryptKeyPasswordChangedResult : IHubMessageData
    {
        public bool Success { get; set; }
        public string Error { get; set; }

        public enum CryptKeyPasswordChangedError
        {
            None,
            PasswordEmpty,
            PasswordRepetitionInvalid,
            PasswordInvalid,
            Unknown
        }
    }
}
