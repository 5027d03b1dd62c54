/*
 * Carries a user's full name, user name and email address.
 */
namespace Hub.Common.MessageData
{
    public class ProfileData : IHubMessageData
    {
        public string FullName { get; set; }

        public string UserName { get; set; }

        public string EMail { get; set; }
    }
}
