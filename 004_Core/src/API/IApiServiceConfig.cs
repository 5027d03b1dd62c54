/*
 * Supplies the request timeout in milliseconds and the largest page size for directory listings.
 */
namespace Core.API
{
    public interface IApiServiceConfig
    {
        int TimeoutInMilliseconds { get; }
        uint GetDirInfoMaxPageSize { get; }
    }
}
