/*
 * Holds a UTF8Encoding so it can be handed to StreamWriterFactory as IUTF8Encoding.
 */
using System.Text;

namespace Updater.Core.MaintenanceService.Adapter
{
  public class UTF8EncodingAdapter : IUTF8Encoding
  {
    public UTF8EncodingAdapter(UTF8Encoding instance)
    {
      Instance = instance;
    }

    public UTF8Encoding Instance { get; }
  }
}
