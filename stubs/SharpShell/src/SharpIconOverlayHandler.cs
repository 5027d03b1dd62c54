// Stands in for SharpShell's SharpShell.SharpIconOverlayHandler.SharpIconOverlayHandler: the base
// class of an icon overlay server. Explorer asks it once for its icon file and priority and then,
// per item, whether the overlay shows (IShellIconOverlayIdentifier).
using System.IO;
using SharpShell.Interop;

namespace SharpShell.SharpIconOverlayHandler
{
    public abstract class SharpIconOverlayHandler : IShellIconOverlayIdentifier
    {
        protected abstract bool CanShowOverlay(string path, FILE_ATTRIBUTE attributes);
        protected abstract System.Drawing.Icon GetOverlayIcon();
        protected abstract int GetPriority();

        int IShellIconOverlayIdentifier.IsMemberOf(string path, FILE_ATTRIBUTE attributes)
        {
            return CanShowOverlay(path, attributes) ? WinError.S_OK : WinError.S_FALSE;
        }

        /// <summary>Explorer loads overlays from icon files, so the icon is written to the temp folder.</summary>
        int IShellIconOverlayIdentifier.GetOverlayInfo(out string iconFile, out int iconIndex)
        {
            iconFile = Path.Combine(Path.GetTempPath(), GetType().FullName + ".ico");
            iconIndex = 0;
            using (var stream = File.Create(iconFile))
                GetOverlayIcon().Save(stream);
            return WinError.S_OK;
        }

        int IShellIconOverlayIdentifier.GetPriority(out int priority)
        {
            priority = GetPriority();
            return WinError.S_OK;
        }
    }
}
