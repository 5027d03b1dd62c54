/*
 * Each call gives a fresh chain, so the status from an earlier build never carries over.
 */
namespace Updater.Common.Adapter
{
  public class X509ChainFactory : IX509ChainFactory
  {
    public IX509ChainAdapter New() => new X509ChainAdapter();
  }
}
