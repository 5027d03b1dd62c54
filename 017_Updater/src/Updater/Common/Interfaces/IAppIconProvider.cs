/*
 * Declares a provider that exposes the application icon as a System.Drawing Icon.
 */
using System.Drawing;

namespace Updater.Common.Interfaces
{
  public interface IAppIconProvider
  {
    Icon AppIcon { get; }
  }
}
