/*
 * Old password, new password typed twice, and a path to export the crypt key to.
 */
namespace Hub.Common.MessageData
{
    public class ChangeCryptKeyPasswordData : IHubMessageData
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string NewPasswordRepeat { get; set; }
        public string ExportCryptKeyPath { get; set; }
    }
}
