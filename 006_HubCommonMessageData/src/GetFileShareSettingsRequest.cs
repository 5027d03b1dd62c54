/*
 * Carries the path whose file share settings are being requested.
 */
namespace Hub.Common.MessageData
{
    public class GetFileShareSettingsRequest : IHubMessageData
    {
        public string Path { get; set; }
    }
}
