/*
 * Declares the application's top-level Run operation, which takes no arguments and returns
 * nothing.
 */
namespace Updater.Common.Interfaces
{
  public interface IAppController
  {
    void Run();
  }
}
