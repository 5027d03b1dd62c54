/*
 * Asks for the key to be exported to the location ExportPath.
 */
namespace Hub.Common.MessageData
{
    public class ExportKeyRequest : IHubMessageData
    {
        public string ExportPath { get; set; }
    }
}
