/*
 * Creates IX509ChainAdapter instances, which build and check certificate chains.
 */
namespace Updater.Common.Adapter
{
    public interface IX509ChainFactory
    {
        IX509ChainAdapter New();
    }
}
