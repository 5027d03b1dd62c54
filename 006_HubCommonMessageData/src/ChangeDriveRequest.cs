/*
 * Changes or removes the WebDAV drive: letter, password, whether to store it, or removal.
 */
namespace Hub.Common.MessageData
{
    public class ChangeDriveRequest : IHubMessageData
    {
        public string DriveLetter { get; set; }
        public string Password { get; set; }
        public bool StorePassword { get; set; }
        public bool RemoveDrive { get; set; }
    }
}
