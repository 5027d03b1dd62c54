/*
 * Holds an app credential's name, username and encoded secret as read-only values, along with a
 * factory that creates them.
 */
namespace Common.AppCredentialManagement
{
    public class AppCredential : IAppCredential
    {
        /// <summary>
        /// Values are stored as given; no check is made for null or empty input.
        /// </summary>
        public AppCredential(string name, string username, string encodedSecret)
        {
            Name = name;
            Username = username;
            EncodedSecret = encodedSecret;
        }

        public string Name { get; }
        public string Username { get; }
        public string EncodedSecret { get; }
    }

    public class AppCredentialFactory : IAppCredentialFactory
    {
        public IAppCredential Create(string name, string username, string encodedSecret) => new AppCredential(name, username, encodedSecret);
    }
}
