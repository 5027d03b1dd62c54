/*
 * Requested width and height of the QR code image in CryptKeyData.
 */
namespace Hub.Common.MessageData
{
    public class CryptKeyDataRequest : IHubMessageData
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
