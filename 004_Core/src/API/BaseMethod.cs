using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using NLog;

namespace Core.API;

/// <summary>
/// Base of every API call: the address and verb it targets, the token it goes out with, and the
/// shared steps that build the request, post its form fields and read the JSON reply into T.
/// </summary>
public abstract class BaseMethod<T>
{
    protected static readonly Logger Log = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Set by the API service before each attempt; a refresh token for the OAuth calls.
    /// </summary>
    public BaseToken Token { get; set; }

    public abstract string ApiUrl { get; }

    public abstract HttpMethod HttpMethod { get; }

    /// <summary>
    /// A request without a body whose JSON reply is read into T.
    /// </summary>
    public virtual async Task<T> ExecuteAsync()
    {
        return await HandleAsyncResponse(CreateRequest());
    }

    protected HttpWebRequest CreateRequest() => ApiRequestHelper.CreateRequest(ApiUrl, Token, HttpMethod);

    protected HttpWebRequest CreateRequest(Uri uri) => ApiRequestHelper.CreateRequest(uri, Token, HttpMethod);

    protected HttpWebRequest CreateUnauthorizedRequest() => ApiRequestHelper.CreateUnauthorizedRequest(ApiUrl, HttpMethod);

    /// <summary>
    /// Writes the pairs form-encoded ("k=v&amp;k=v") as the request body.
    /// </summary>
    protected static void AddParametersAsPostDataToRequest(IEnumerable<KeyValuePair<string, string>> parameters, HttpWebRequest request)
    {
        var data = Encoding.UTF8.GetBytes(Utils.BuildPostArgs(parameters));
        request.ContentLength = data.Length;
        using var stream = request.GetRequestStream();
        stream.Write(data, 0, data.Length);
    }

    /// <summary>
    /// Sends the request and reads the JSON body into T; failures are logged and rethrown.
    /// </summary>
    protected async Task<T> HandleAsyncResponse(HttpWebRequest request)
    {
        try
        {
            using var response = await request.GetResponseAsync().ConfigureAwait(false);
            using var stream = response.GetResponseStream();
            return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
        }
        catch (WebException exception)
        {
            Log.Error(exception, "Web exception in {0}", GetType().Name);
            throw;
        }
        catch (SerializationException exception)
        {
            Log.Error(exception, "Serialization exception in {0}", GetType().Name);
            throw;
        }
    }
}
