using System.Linq;

namespace App.Core.CameraUpload.Settings
{
    /// <summary>
    /// Maps the saved import mode to the uppercase file extensions (without dots) that a device
    /// import should pick up.
    /// </summary>
    public class CameraUploadImportedExtensionsProvider : ICameraUploadImportedExtensionsProvider
    {
        private readonly ICameraUploadSettings _settings;

        public CameraUploadImportedExtensionsProvider(ICameraUploadSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// A public static mutable array: callers get this same instance from PhotosOnly mode, so
        /// writing to it changes it for everyone.
        /// </summary>
        public static readonly string[] ImageExtensions =
        {
            "JPEG", "JPG", // Common format
            "TIF", "TIFF", // Common format
            "GIF", // Common format
            "PNG", // Common format
            "RAW", "BMP", "DIB", "JFIF", "JPE", "JXR", // Lowest common denominator between MS Windows, Mac Os and iOS since they all share JPEG.
            "EDP", // Canon
            "PANO", // Casio
            "ARW", // Sony
            "CR2", "CRW", // Canon
            "ERF", // Epson
            "KDC", // Kodak
            "MRW", // Minolta
            "NEF", "NRW", // Nikon
            "ORF", // Olympus
            "PEF", // Pentax
            "RAF", // Fuji
            "RW2", "RWL", // Panasonic
            "SR2", "SRW" // Samsung
        };

        public static readonly string[] VideoExtensions =
        {
            "AVI", // Part of RIFF format family
            "MOV", // Mac OS
            "WMV", "ASF", // Windows
            "MP4", "3G2", "3GP", "3GP2", "3GPP", // MPEG-4 containers
            "M2T", "M2TS", "M4V", "MP4V", "MTS", "WM", // More video containers
            "LRV", // Low resolution video created by some Camera models
            "MPEG", "MPG" // Old SD movie format
        };

        public string[] GetExtensionsForCurrentImportMode()
        {
            return GetExtensionsForImportMode(
                _settings.GetImportMode()
            );
        }

        /// <summary>
        /// Any mode other than PhotosOnly, including unknown enum values, gets images plus videos.
        /// That combined list is a fresh array on every call.
        /// </summary>
        private string[] GetExtensionsForImportMode(CameraUploadImportMode importMode)
        {
            if (importMode == CameraUploadImportMode.PhotosOnly)
            {
                return ImageExtensions;
            }

            var extensions = ImageExtensions
                .Concat(VideoExtensions);


            return extensions.ToArray();
        }
    }
}
