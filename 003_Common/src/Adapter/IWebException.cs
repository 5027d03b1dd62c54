/*
 * Exposes a web failure's status and its response as a wrapper.
 */
using System.Net;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IWebException
    {
        WebExceptionStatus Status { get; }

        IWebResponse Response { get; }
    }
}
