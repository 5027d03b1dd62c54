/*
 * Reports whether applying proxy settings succeeded and returns a set of proxy settings alongside
 * that flag.
 */
namespace Hub.Common.MessageData
{
    public class SetProxySettingsResponseData : IHubMessageData
    {
        public bool IsSuccess { get; set; }

        public ProxySettingsData Data { get; set; }
    }
}
