/*
 * Lists the three proxy modes, with None as 0 and therefore the default.
 */
namespace Core.Services
{
    public enum ProxyUsage
    {
        None,
        Auto,
        Manual
    }
}
