/*
 * Sets up the drive: letter, password, and whether to remember the setup.
 */
namespace Hub.Common.MessageData
{
    public class SetUpDriveRequestData : IHubMessageData
    {
        public string DriveLetter { get; set; }
        public string DrivePassword { get; set; }
        public bool RememberDriveSetup { get; set; }
    }
}
