/*
 * Declares producing the user agent string through a parameterless method.
 */
namespace Updater.Common.Interfaces
{
  public interface IUserAgent
  {
    string GetUserAgentString();
  }
}
