namespace Hub.Common.MessageData
{
    /// <summary>
    /// Whether a WebDAV drive is set up, on which letter, and whether its password is stored.
    /// </summary>
    public class DriveConfig : IHubMessageData
    {
        public bool IsConfigured { get; set; }
        public string DriveLetter { get; set; }
        public bool HasPassword { get; set; }
    }
}
