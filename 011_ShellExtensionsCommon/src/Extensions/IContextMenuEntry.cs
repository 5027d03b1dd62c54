/*
 * Contract for a shell context-menu handler: decide visibility for a selection, then build the
 * menu.
 */
using System.Windows.Forms;

namespace ShellExtensions.Common.Extensions
{
    public interface IContextMenuEntry
    {
        bool CanShowMenu(string[] selectedPaths, string folderPath);
        ContextMenuStrip CreateMenu(string[] selectedItemPaths, string folderPath);
    }
}
