/*
 * Renders the user's key file bytes as a QR code image at the requested width and height. The
 * image is returned to the UI as a base64 PNG string.
 */
using System.IO;
using System.Threading.Tasks;
using App.Core.QRCode;
using Common.Logging;
using Core.Crypt;
using static Hub.Common.HubMessageNames;
using Hub.Common.MessageData;
using ZXing;
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.Crypt;

public class GetKeyAsQrCodeAction : IHubAction
{
    private readonly IQrCodeEncoder _codeEncoder;
    private readonly IUserKeyManager _userKeyManager;

    public GetKeyAsQrCodeAction(IQrCodeEncoder codeEncoder, IUserKeyManager userKeyManager)
    {
        _codeEncoder = codeEncoder;
        _userKeyManager = userKeyManager;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var requestData = channel.GetMessageData<CryptKeyDataRequest>();
        var userKeyBytes = _userKeyManager.UserKeyFileBytes;
        var qrCode = _codeEncoder.Encode(requestData.Width, requestData.Height, userKeyBytes);

        // When the encoder returns no image, the answer still goes out with Base64QrCode left
        // null.
        var responseData = new CryptKeyData { Base64QrCode = null };
        if (qrCode != null)
        {
            responseData.Base64QrCode = ToBase64String(qrCode);
        }
        await channel.Send(App2Ui.CryptKeyResponseData, responseData);
    }

    private static string ToBase64String(System.Drawing.Bitmap image)
    {
        // The bitmap is written into memory as PNG, and those bytes are turned into one base64
        // string.
        var temporaryMemoryStream = new MemoryStream();

        image.Save(temporaryMemoryStream, System.Drawing.Imaging.ImageFormat.Png);

        return System.Convert.ToBase64String(temporaryMemoryStream.ToArray());
    }
}
