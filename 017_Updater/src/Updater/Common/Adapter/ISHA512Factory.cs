/*
 * Declares a factory that creates new disposable SHA-512 hasher instances.
 */
namespace Updater.Common.Adapter
{
  public interface ISHA512Factory
  {
    ISHA512 Create();
  }
}
