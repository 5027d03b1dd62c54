/*
 * Result of saving backup settings: only whether the name had an error.
 */
namespace Hub.Common.MessageData
{
    public class SaveBackupConfigurationResultData : IHubMessageData
    {
        public bool HasNameError { get; set; }
    }
}
