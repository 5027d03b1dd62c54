// Stands in for SharpShell's SharpShell.Interop: the shell interfaces Explorer calls a server
// through (IShellExtInit, IContextMenu, IShellIconOverlayIdentifier) and FILE_ATTRIBUTE. The COM
// signatures (PIDLs, data objects, HMENUs) are given as managed values: paths and a menu that is a
// list of lines.
using System;
using System.Collections.Generic;

namespace SharpShell.Interop
{
    [Flags]
    public enum FILE_ATTRIBUTE : uint
    {
        FILE_ATTRIBUTE_DIRECTORY = 0x10,
        FILE_ATTRIBUTE_NORMAL = 0x80
    }

    public static class WinError
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
    }

    public interface IShellExtInit
    {
        /// <summary>The folder Explorer shows and the items selected in it (none for its background).</summary>
        int Initialize(string folderPath, IEnumerable<string> selectedItemPaths);
    }

    public interface IContextMenu
    {
        /// <summary>Adds the server's items to menu, commands numbered from idCmdFirst; returns how many ids it took.</summary>
        int QueryContextMenu(IList<string> menu, uint idCmdFirst);

        /// <summary>idCmd is the offset of the chosen command from idCmdFirst.</summary>
        int InvokeCommand(uint idCmd);
    }

    public interface IShellIconOverlayIdentifier
    {
        /// <summary>S_OK when the overlay shows for the path, S_FALSE when not.</summary>
        int IsMemberOf(string path, FILE_ATTRIBUTE attributes);

        int GetOverlayInfo(out string iconFile, out int iconIndex);

        int GetPriority(out int priority);
    }
}
