/*
 * The number of local crypt containers as one count.
 */
namespace Hub.Common.MessageData
{
    public class LocalCryptContainerCountData : IHubMessageData
    {
        public int ContainerCount { get; set; }
    }
}
