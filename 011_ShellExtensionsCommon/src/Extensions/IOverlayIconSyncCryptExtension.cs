/*
 * Contract for an overlay handler: per-path visibility test, icon and priority.
 */
using System.Drawing;

namespace ShellExtensions.Common.Extensions
{
    public interface IOverlayIconSyncCryptExtension
    {
        bool CanShowOverlay(string path);
        Icon GetOverlayIcon();
        int GetPriority();
    }
}
