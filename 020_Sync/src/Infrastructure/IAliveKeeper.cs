/*
 * Declares a single parameterless KeepAlive call with no result.
 */
namespace Sync.Infrastructure;

public interface IAliveKeeper
{
    void KeepAlive();
}
