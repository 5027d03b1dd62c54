/*
 * Carries a login code as hub message data.
 */
namespace Hub.Common.MessageData
{
    public class LoginData : IHubMessageData
    {
        public string LoginCode { get; set; }
    }
}
