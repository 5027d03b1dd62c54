/*
 * Picks a timeout from an API method's HTTP verb by testing it against five verbs in turn. Every
 * per-verb property returns DefaultTimeoutInMilliseconds, so changing that value moves all verbs
 * at once.
 */
using Core.API;

namespace Core.OAuth;

/// <summary>
/// Three minutes for every verb, as ApiServiceConfig gives the sync calls.
/// </summary>
public class OAuthApiTimeoutProvider : IOAuthApiTimeoutProvider
{
    /// <summary>
    /// 180000 ms = 180 s = 3 minutes.
    /// </summary>
    public int DefaultTimeoutInMilliseconds => 180000;
    public int HttpGetTimeoutInMilliseconds => DefaultTimeoutInMilliseconds;
    public int HttpPutTimeoutInMilliseconds => DefaultTimeoutInMilliseconds;
    public int HttpPostTimeoutInMilliseconds => DefaultTimeoutInMilliseconds;
    public int HttpPatchTimeoutInMilliseconds => DefaultTimeoutInMilliseconds;
    public int HttpDeleteTimeoutInMilliseconds => DefaultTimeoutInMilliseconds;

    public int TimeoutInMillisecondsOf<T>(BaseMethod<T> baseMethod)
    {
        var method = baseMethod.HttpMethod;
        // HttpMethod equality compares the method names case-insensitively, so a method built from
        // "get" matches Get too.
        if (method == HttpMethod.Get) return HttpGetTimeoutInMilliseconds;
        if (method == HttpMethod.Put) return HttpPutTimeoutInMilliseconds;
        if (method == HttpMethod.Post) return HttpPostTimeoutInMilliseconds;
        if (method == HttpMethod.Patch) return HttpPatchTimeoutInMilliseconds;
        if (method == HttpMethod.Delete) return HttpDeleteTimeoutInMilliseconds;
        // Any other verb, such as Head or Options, gets the default.
        return DefaultTimeoutInMilliseconds;
    }
}
