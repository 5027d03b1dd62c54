/*
 * Converts objects to and from JSON text. Every call builds a fresh JavaScriptSerializer with
 * default settings, so no serializer state carries over between calls.
 */
using System.Web.Script.Serialization;

namespace Updater.Common.Adapter
{
  public class JavaScriptSerializerAdapter : IJavaScriptSerializer
  {
    public string Serialize(object obj)
    {
      return new JavaScriptSerializer().Serialize(obj);
    }

    public T Deserialize<T>(string input)
    {
      return new JavaScriptSerializer().Deserialize<T>(input);
    }
  }
}
