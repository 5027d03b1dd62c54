using Common.Infrastructure;

namespace Common.Adapter
{
    /// <summary>
    /// The response carried by an IWebException; HTTP responses come as IHttpWebResponse.
    /// </summary>
    [NoIocRegistrationRequired]
    public interface IWebResponse
    {
    }
}
