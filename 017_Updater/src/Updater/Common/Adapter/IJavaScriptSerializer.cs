/*
 * Declares serializing an object to a string and generically deserializing a string.
 */
namespace Updater.Common.Adapter
{
  public interface IJavaScriptSerializer
  {
    string Serialize(object obj);
    T Deserialize<T>(string input);
  }
}
