/*
 * Path of a key file to import, with its password.
 */
namespace Hub.Common.MessageData
{
    public class ImportKeyRequestData : IHubMessageData
    {
        public string KeyFilePath { get; set; }
        public string Password { get; set; }
    }
}
