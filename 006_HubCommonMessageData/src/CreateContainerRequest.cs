/*
 * Names a new container, its folder, and whether to open Explorer.
 */
namespace Hub.Common.MessageData
{
    public class CreateContainerRequest : IHubMessageData
    {
        public string Name { get; set; }
        public string Folder { get; set; }
        public bool OpenExplorer { get; set; }
    }
}
