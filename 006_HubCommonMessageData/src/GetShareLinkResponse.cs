/*
 * Returns a share link string with independent flags for expired, offline, empty and error
 * outcomes, plus error text for a failed share.
 */
namespace Hub.Common.MessageData
{
    public class GetShareLinkResponse : IHubMessageData
    {
        public string ShareLink { get; set; }

        public bool IsExpired { get; set; }

        public bool IsOffline { get; set; }

        public bool IsEmpty { get; set; }

        public bool IsError { get; set; }

        public string ShareError { get; set; }
    }
}
