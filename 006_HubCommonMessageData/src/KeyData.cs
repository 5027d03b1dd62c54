using System.Collections.Generic;

namespace Hub.Common.MessageData
{
    /// <summary>
    /// Creates a crypt key; the same object goes back with Errors set.
    /// </summary>
    public class KeyData : IHubMessageData
    {
        public string Password { get; set; }
        public string PasswordRepeat { get; set; }
        public string BackupDirectory { get; set; }
        public List<string> Errors { get; set; }
    }
}
