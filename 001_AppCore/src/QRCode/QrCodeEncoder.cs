/*
 * Renders bytes as a QR code bitmap of the requested size, by Base64-encoding them and passing the
 * text to a ZXing writer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ZXing;
using ZXing.QrCode;

namespace App.Core.QRCode;

public class QrCodeEncoder : IQrCodeEncoder
{
    public Bitmap Encode(
        int width,
        int height,
        byte[] bytes)
    {
        // The size checks sit outside the try, so they surface as ArgumentException. Any encoding
        // failure, including null bytes, becomes a QrCodeEncodingException that does not keep the
        // original exception.
        if (width <= 0) throw new ArgumentException("width <= 0", nameof(width));
        if (height <= 0) throw new ArgumentException("height <= 0", nameof(height));

        try
        {
            var barcodeWriter = CreateQrCodeWriter(width, height);
            return barcodeWriter.Write(Convert.ToBase64String(bytes));
        }
        catch (Exception)
        {
            throw new QrCodeEncodingException();
        }
    }
    
    private static BarcodeWriter<Bitmap> CreateQrCodeWriter(int width, int height) => new()
    {
        Format = BarcodeFormat.QR_CODE,
        Renderer = new QrCodeBitmapRenderer(),
        Options = new QrCodeEncodingOptions { Width = width, Height = height }
    };
}
