/*
 * Returns a System.Drawing.Bitmap of a given width and height from a byte array.
 */
using System.Drawing;

namespace App.Core.QRCode
{
    public interface IQrCodeEncoder
    {
        Bitmap Encode(int width, int height, byte[] bytes);
    }
}
