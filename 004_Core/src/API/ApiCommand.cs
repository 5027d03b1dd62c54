using System.Net;

namespace Core.API;

/// <summary>
/// A call that sends its form fields and needs no reply body: a status that is not a success
/// surfaces as a WebException, so a completed call returns true.
/// </summary>
public abstract class ApiCommand : BaseMethod<bool>
{
    protected abstract IEnumerable<KeyValuePair<string, string>> Parameters { get; }

    public override async Task<bool> ExecuteAsync()
    {
        HttpWebRequest request = CreateRequest();
        AddParametersAsPostDataToRequest(Parameters, request);
        using var response = await request.GetResponseAsync().ConfigureAwait(false);
        return true;
    }
}
