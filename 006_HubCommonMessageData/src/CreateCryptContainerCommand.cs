/*
 * Target folder for a new crypt container, and whether to open Explorer.
 */
namespace Hub.Common.MessageData
{
    public class CreateCryptContainerCommand : IHubMessageData
    {
        public string FolderPath { get; set; }
        public bool OpenExplorer { get; set; }
    }
}
