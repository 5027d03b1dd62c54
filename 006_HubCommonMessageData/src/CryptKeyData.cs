namespace Hub.Common.MessageData
{
    /// <summary>
    /// The crypt key as a PNG QR code in Base64.
    /// </summary>
    public class CryptKeyData : IHubMessageData
    {
        public string Base64QrCode { get; set; }
    }
}
