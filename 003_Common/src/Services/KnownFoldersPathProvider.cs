/*
 * Returns the current user's Downloads folder by asking the shell, through IShell32, for the known
 * folder with a fixed id.
 */
using System;
using System.Runtime.InteropServices;
using Common.Adapter;

namespace Common.Services
{
    /// <summary>
    /// Asks the Windows shell for known folders.
    /// </summary>
    public class KnownFoldersPathProvider : IKnownFoldersPathProvider
    {
        private static readonly Guid DownloadsFolderId = new Guid("374DE290-123F-4565-9164-39C4925E467B");
        private readonly IShell32 _shell32;

        public KnownFoldersPathProvider(IShell32 shell32)
        {
            _shell32 = shell32;
        }

        public string UserDownloadsFolder()
        {
            // A failing HRESULT becomes an exception, so a path is returned only on success. Flags
            // 0 and a null token ask for the current user's default location.
            Marshal.ThrowExceptionForHR(_shell32.SHGetKnownFolderPath(DownloadsFolderId, 0, IntPtr.Zero, out var path));
            return path;
        }
    }
}
