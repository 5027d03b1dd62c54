/*
 * Where decrypted data goes: a target path and a folder name.
 */
namespace Hub.Common.MessageData
{
    public class DecryptDataRequest : IHubMessageData
    {
        public string ExportPath { get; set; }
        public string ExportFolderName { get; set; }
    }
}
