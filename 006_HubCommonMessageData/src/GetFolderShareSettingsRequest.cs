/*
 * Carries the path whose folder share settings are being requested.
 */
namespace Hub.Common.MessageData
{
    public class GetFolderShareSettingsRequest : IHubMessageData
    {
        public string Path { get; set; }
    }
}
