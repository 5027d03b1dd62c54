using System.Drawing;
using System.Windows.Forms;
using Updater.Common.Interfaces;

namespace Updater.App.Main
{
    /// <summary>
    /// The icon of the updater's executable.
    /// </summary>
    public class AppIconProvider : IAppIconProvider
    {
        public Icon AppIcon => Icon.ExtractAssociatedIcon(Application.ExecutablePath);
    }
}
