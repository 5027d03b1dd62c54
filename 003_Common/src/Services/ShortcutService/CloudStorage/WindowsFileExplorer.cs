using System;
using Common.Adapter;

namespace Common.Services.ShortcutService.CloudStorage
{
    public class WindowsFileExplorer : IWindowsFileExplorer
    {
        private const int ShcneAssocChanged = 0x08000000;
        private const uint ShcnfIdList = 0x0000;

        private readonly IShell32 _shell32;

        public WindowsFileExplorer(IShell32 shell32)
        {
            _shell32 = shell32;
        }

        /// <summary>
        /// Tells the shell that associations changed, which makes Explorer re-read the registry.
        /// </summary>
        public void Refresh() => _shell32.SHChangeNotify(ShcneAssocChanged, ShcnfIdList, IntPtr.Zero, IntPtr.Zero);
    }
}
