namespace Hub.Common.MessageData
{
    /// <summary>
    /// Outcome of changing the WebDAV drive; Error holds a ChangeDriveResponseErrorType name.
    /// </summary>
    public class ChangeDriveResponse : IHubMessageData
    {
        public bool IsSuccess { get; set; }
        public string Error { get; set; }

        public enum ChangeDriveResponseErrorType
        {
            InvalidCredential,
            BadDriveLetter
        }
    }
}
