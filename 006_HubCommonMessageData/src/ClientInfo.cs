/*
 * Carries the redirect URI and the authorization URI as plain strings.
 */
namespace Hub.Common.MessageData
{
    public class ClientInfo : IHubMessageData
    {
        public string RedirectUri { get; set; }
        public string AuthorizationUri { get; set; }
    }
}
