/*
 * Declares a single BootStrap call, which takes no arguments and returns nothing.
 */
namespace Updater.Common.Interfaces
{
  public interface IBootStrapper
  {
    void BootStrap();
  }
}
