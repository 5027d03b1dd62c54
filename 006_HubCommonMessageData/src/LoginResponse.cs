/*
 * Tells the receiver after login whether to show the welcome screen.
 */
namespace Hub.Common.MessageData
{
    public class LoginResponse : IHubMessageData
    {
        public bool ShowWelcomeScreen { get; set; }
    }
}
