/*
 * Declares a factory that creates X509 chain adapters for building certificate chains.
 */
namespace Updater.Common.Adapter
{
  public interface IX509ChainFactory
  {
    IX509ChainAdapter New();
  }
}
