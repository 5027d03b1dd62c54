/*
 * Declares creating a UTF-8 encoding and choosing whether it emits a byte-order mark.
 */
namespace Updater.Core.MaintenanceService.Adapter
{
  public interface IUTF8EncodingFactory
  {
    IUTF8Encoding New(bool encoderShouldEmitUTF8Identifier);
  }
}
