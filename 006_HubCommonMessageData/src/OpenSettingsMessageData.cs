/*
 * Asks for settings to be opened at the location named by OpenAtId.
 */
namespace Hub.Common.MessageData
{
    public class OpenSettingsMessageData : IHubMessageData
    {
        public string OpenAtId { get; set; }
    }
}
