using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace App.Core.QRCode;

/// <summary>
/// Draws an encoded code as a bitmap: black modules on white, one matrix cell per pixel (the
/// writer already scales the matrix to the requested size).
/// </summary>
public class QrCodeBitmapRenderer : IBarcodeRenderer<Bitmap>
{
    public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content)
    {
        return Render(matrix, format, content, null);
    }

    public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
    {
        var bitmap = new Bitmap(matrix.Width, matrix.Height);
        for (var y = 0; y < matrix.Height; y++)
        {
            for (var x = 0; x < matrix.Width; x++)
            {
                bitmap.SetPixel(x, y, matrix[x, y] ? Color.Black : Color.White);
            }
        }

        return bitmap;
    }
}
