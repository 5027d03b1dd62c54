/*
 * One flag: whether shell extensions are to be used.
 */
namespace Hub.Common.MessageData
{
    public class UseShellExtensionsData : IHubMessageData
    {
        public bool UseShellExtensions { get; set; }
    }
}
