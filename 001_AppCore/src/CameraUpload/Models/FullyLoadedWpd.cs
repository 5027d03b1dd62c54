/*
 * Carries a single device root entry, with no behaviour of its own.
 */
using WpdNet.Lib.Model;

namespace App.Core.CameraUpload.Models
{
    public class FullyLoadedWpd
    {
        public WpdRootEntry WpdItem { get; }

        public FullyLoadedWpd(WpdRootEntry rootEntry)
        {
            WpdItem = rootEntry;
        }
    }
}
