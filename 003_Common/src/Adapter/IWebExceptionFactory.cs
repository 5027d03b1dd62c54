/*
 * Wraps a caught WebException into IWebException for code working with interfaces.
 */
using System.Net;

namespace Common.Adapter
{
    public interface IWebExceptionFactory
    {
        IWebException NewWebException(WebException webException);
    }
}
