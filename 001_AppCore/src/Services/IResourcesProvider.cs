/*
 * Read-only strings for texts, a root name and an office cloud storage entry, plus a lookup by
 * string key.
 */
namespace App.Core.Services
{
    public interface IResourcesProvider
    {
        string CameraUploadAutoPlayHandlerText { get; }
        string TriViewerRootName { get; }

        string GetAppResourceByKey(string key);

        /// <summary>
        /// These public modifiers change nothing, since interface members are public by default.
        /// </summary>
        public string OfficeCloudStorageServiceDisplayName { get; }

        public string OfficeCloudStorageServiceLearnMoreUrl { get; }

        public string OfficeCloudStorageServiceManageUrl { get; }

        /// <summary>
        /// Six icon strings follow, named for sizes from 16 to 48.
        /// </summary>
        public string OfficeCloudStorageServiceUrl16X16 { get; }

        public string OfficeCloudStorageServiceUrl20X20 { get; }

        public string OfficeCloudStorageServiceUrl24X24 { get; }

        public string OfficeCloudStorageServiceUrl32X32 { get; }

        public string OfficeCloudStorageServiceUrl40X40 { get; }

        public string OfficeCloudStorageServiceUrl48X48 { get; }

        string IpcFailureText { get; }
        string IpcFailureCaption { get; }
    }
}
