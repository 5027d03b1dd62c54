/*
 * Supplies the System.Drawing Icon used as the application's icon.
 */
using System.Drawing;

namespace Updater.Common.Interfaces
{
    public interface IAppIconProvider
    {
        Icon AppIcon { get; }
    }
}
