/*
 * Holds proxy configuration as three mode flags (auto, manual, none) plus server, port, a
 * password-required flag and credentials. The mode flags are separate booleans, so nothing in this
 * type keeps them mutually exclusive.
 */
namespace Hub.Common.MessageData
{
    public class ProxySettingsData : IHubMessageData
    {
        public bool UseAutoProxy { get; set; }

        public bool UseManualProxy { get; set; }

        public bool UseNoProxy { get; set; }

        public string Server { get; set; }

        public int Port { get; set; }

        public bool RequiresPassword { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
