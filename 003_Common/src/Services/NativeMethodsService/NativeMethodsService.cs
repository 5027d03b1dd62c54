/*
 * Wraps two shell calls: a silent SHFileOperation delete that moves a file to the recycle bin, and
 * SHChangeNotify, which tells Explorer that an item or folder changed so it redraws its overlay
 * icon.
 */
using System;
using System.Runtime.InteropServices;
using Common.Adapter;

namespace Common.Services.NativeMethodsService
{
    public class NativeMethodsService : INativeMethodsService
    {
        private const int FoDelete = 0x0003;
        private const short FofSilent = 0x0004, FofNoConfirmation = 0x0010, FofAllowUndo = 0x0040, FofNoErrorUi = 0x0400;
        private const int ShcneUpdateDir = 0x00001000, ShcneUpdateItem = 0x00002000;
        private const uint ShcnfPathW = 0x0005;

        private readonly IShell32 _shell32;

        public NativeMethodsService(IShell32 shell32)
        {
            _shell32 = shell32;
        }

        public void MoveToRecycleBin(string filePath)
        {
            // Off Windows the move is handed to WindowsHost.RecycleBin, and the shell is not
            // called.
            if (!OperatingSystem.IsWindows()) { WindowsHost.RecycleBin.MoveToRecycleBin(filePath); return; }
            // pFrom is a list of paths ended by a double null, so one path gets two trailing
            // nulls. FofAllowUndo sends the delete to the recycle bin, and the other flags
            // suppress the confirmation, progress and error dialogs.
            var operation = new FileOperation
            {
                wFunc = FoDelete,
                pFrom = filePath + '\0' + '\0',
                fFlags = FofAllowUndo | FofNoConfirmation | FofSilent | FofNoErrorUi
            };
            _shell32.SHFileOperation(ref operation);
        }

        public void RefreshOverlayIcon(string path, bool isFolder)
        {
            // With ShcnfPathW the shell reads the path as a wide-string pointer. The string is
            // copied to unmanaged memory and freed in finally, even when the call throws.
            var pathPointer = Marshal.StringToHGlobalUni(path);
            try
            {
                _shell32.SHChangeNotify(isFolder ? ShcneUpdateDir : ShcneUpdateItem, ShcnfPathW, pathPointer, IntPtr.Zero);
            }
            finally
            {
                Marshal.FreeHGlobal(pathPointer);
            }
        }
    }
}
