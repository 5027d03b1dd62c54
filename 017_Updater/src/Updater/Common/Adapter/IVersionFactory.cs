/*
 * Declares a factory that builds a comparable version from its string form.
 */
namespace Updater.Common.Adapter
{
  public interface IVersionFactory
  {
    IVersion New(string version);
  }
}
