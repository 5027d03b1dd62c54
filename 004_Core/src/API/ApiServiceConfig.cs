/*
 * Fixed API settings: a 180-second request timeout and a directory page size of 5000 members.
 */
namespace Core.API
{
    public class ApiServiceConfig : IApiServiceConfig
    {
        public int TimeoutInMilliseconds { get; } = 180000;
        public uint GetDirInfoMaxPageSize { get; } = 5000;
    }
}
