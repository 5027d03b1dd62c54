// Stands in for SharpShell's SharpShell.SharpContextMenu.SharpContextMenu: the base class of a
// context-menu server. It takes Explorer's selection (IShellExtInit), asks CanShowMenu, turns the
// ContextMenuStrip from CreateMenu into menu lines with command ids (IContextMenu.QueryContextMenu)
// and clicks the item of a command id (IContextMenu.InvokeCommand).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SharpShell.Interop;

namespace SharpShell.SharpContextMenu
{
    public abstract class SharpContextMenu : IShellExtInit, IContextMenu
    {
        private readonly List<ToolStripItem> _commands = new List<ToolStripItem>();
        private ContextMenuStrip _menu;

        protected IEnumerable<string> SelectedItemPaths { get; private set; } = Enumerable.Empty<string>();
        protected string FolderPath { get; private set; }

        protected abstract bool CanShowMenu();
        protected abstract ContextMenuStrip CreateMenu();

        int IShellExtInit.Initialize(string folderPath, IEnumerable<string> selectedItemPaths)
        {
            FolderPath = folderPath;
            SelectedItemPaths = selectedItemPaths.ToArray();
            return WinError.S_OK;
        }

        int IContextMenu.QueryContextMenu(IList<string> menu, uint idCmdFirst)
        {
            _commands.Clear();
            if (!CanShowMenu())
                return 0;
            _menu = CreateMenu();
            AddItems(menu, _menu.Items, idCmdFirst, "");
            // Returns the bare count of command items, while the shell's
            // IContextMenu.QueryContextMenu returns that count as the code of a success HRESULT.
            return _commands.Count;
        }

        int IContextMenu.InvokeCommand(uint idCmd)
        {
            if (idCmd >= _commands.Count)
                return WinError.S_FALSE;
            _commands[(int)idCmd].PerformClick();
            return WinError.S_OK;
        }

        private void AddItems(IList<string> menu, ToolStripItemCollection items, uint idCmdFirst, string indent)
        {
            foreach (ToolStripItem item in items)
            {
                if (item is ToolStripSeparator)
                {
                    menu.Add(indent + "----");
                    continue;
                }
                var dropDown = (item as ToolStripMenuItem)?.DropDownItems;
                if (dropDown != null && dropDown.Count > 0)
                {
                    menu.Add(indent + item.Text + " >");
                    AddItems(menu, dropDown, idCmdFirst, indent + "    ");
                    continue;
                }
                menu.Add($"{indent}[{idCmdFirst + _commands.Count}] {item.Text}");
                _commands.Add(item);
            }
        }
    }
}
