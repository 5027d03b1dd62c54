/*
 * Exposes one query telling whether a network is reported available.
 */
namespace Common.Adapter
{
    public interface INetworkInterface
    {
        bool GetIsNetworkAvailable();
    }
}
