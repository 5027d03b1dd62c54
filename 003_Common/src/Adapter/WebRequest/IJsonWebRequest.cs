/*
 * Declares fetching a response body as JSON text in one call.
 */
namespace Common.Adapter.WebRequest
{
    public interface IJsonWebRequest
    {
        string GetJson();
    }
}
