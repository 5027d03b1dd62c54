/*
 * Asks for a share link for one path and flags whether that path is a folder.
 */
namespace Hub.Common.MessageData
{
    public class GetShareLinkRequest : IHubMessageData
    {
        public string Path { get; set; }
        public bool IsFolder { get; set; }
    }
}
