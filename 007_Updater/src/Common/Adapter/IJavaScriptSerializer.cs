/*
 * Converts objects to JSON strings, and JSON strings back to an object of a given type.
 */
namespace Updater.Common.Adapter
{
    public interface IJavaScriptSerializer
    {
        string Serialize(object obj);
        T Deserialize<T>(string input);
    }
}
