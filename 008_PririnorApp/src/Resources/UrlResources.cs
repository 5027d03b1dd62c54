/*
 * Exposes the link strings of the embedded UrlResources table as static properties, and each
 * property looks its key up through one shared ResourceManager using Culture.
 */
namespace Pririnor.App.Resources {
    /// <summary>
    /// The links of UrlResources.resx, which are not localized.
    /// </summary>
    public class UrlResources {
        /// <summary>
        /// Filled on the first access of ResourceManager and reused afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        internal UrlResources() {
        }

        /// <summary>
        /// The base name must match the embedded resource's name, or lookups throw
        /// MissingManifestResourceException.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("Pririnor.App.Resources.UrlResources", typeof(UrlResources).Assembly);

        /// <summary>
        /// When left null, lookups use the current UI culture.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// GetString returns null when the key is absent.
        /// </summary>
        public static string OfficeCloudStorageService_LearnMoreUrl => ResourceManager.GetString("OfficeCloudStorageService_LearnMoreUrl", Culture);

        public static string OfficeCloudStorageService_ManageUrl => ResourceManager.GetString("OfficeCloudStorageService_ManageUrl", Culture);

        /// <summary>
        /// The Url16x16 to Url48x48 keys give one address for each pixel size named in the key.
        /// </summary>
        public static string OfficeCloudStorageService_Url16x16 => ResourceManager.GetString("OfficeCloudStorageService_Url16x16", Culture);

        public static string OfficeCloudStorageService_Url20x20 => ResourceManager.GetString("OfficeCloudStorageService_Url20x20", Culture);

        public static string OfficeCloudStorageService_Url24x24 => ResourceManager.GetString("OfficeCloudStorageService_Url24x24", Culture);

        public static string OfficeCloudStorageService_Url32x32 => ResourceManager.GetString("OfficeCloudStorageService_Url32x32", Culture);

        public static string OfficeCloudStorageService_Url40x40 => ResourceManager.GetString("OfficeCloudStorageService_Url40x40", Culture);

        public static string OfficeCloudStorageService_Url48x48 => ResourceManager.GetString("OfficeCloudStorageService_Url48x48", Culture);
    }
}
