/*
 * Drive setup outcome: success, and whether the password was invalid.
 */
namespace Hub.Common.MessageData
{
    public class SetUpDriveResponseData : IHubMessageData
    {
        public bool Success { get; set; }
        public bool PasswordInvalid { get; set; }
    }
}
