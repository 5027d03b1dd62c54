/*
 * Supplies HTTP timeouts in milliseconds: a default, one for each HTTP verb, and
 * TimeoutInMillisecondsOf, which looks up the timeout for a given BaseMethod request.
 */
using Common;
using Common.Infrastructure;
using Core.API;

namespace Core.OAuth
{
    public interface IOAuthApiTimeoutProvider
    {
        int DefaultTimeoutInMilliseconds { get; }
        int HttpGetTimeoutInMilliseconds { get; }
        int HttpPutTimeoutInMilliseconds { get; }
        int HttpPostTimeoutInMilliseconds { get; }
        int HttpPatchTimeoutInMilliseconds { get; }
        int HttpDeleteTimeoutInMilliseconds { get; }
        int TimeoutInMillisecondsOf<T>(BaseMethod<T> baseMethod);
    }
}
