/*
 * The flag decides whether writers emit a UTF-8 byte order mark at the start of a file.
 */
using System.Text;

namespace Updater.Core.MaintenanceService.Adapter
{
  public class UTF8EncodingFactory : IUTF8EncodingFactory
  {
    public IUTF8Encoding New(bool encoderShouldEmitUTF8Identifier) => new UTF8EncodingAdapter(new UTF8Encoding(encoderShouldEmitUTF8Identifier));
  }
}
