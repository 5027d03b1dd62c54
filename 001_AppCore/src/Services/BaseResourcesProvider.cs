/*
 * Serves every resource string through one helper: each property and GetAppResourceByKey return
 * whatever Debugging.BreakOrReturnEmptyString returns, and the key passed to GetAppResourceByKey
 * is not used. The class is abstract but declares no abstract members, and
 * OfficeCloudStorageService reads its registry values through IResourcesProvider.
 */
using Common.Debugging;

namespace App.Core.Services
{
    public abstract class BaseResourcesProvider : IResourcesProvider
    {
        public string CameraUploadAutoPlayHandlerText => BreakOrReturnEmptyString();

        public string TriViewerRootName => BreakOrReturnEmptyString();

        public string GetAppResourceByKey(string key)
        {
            return BreakOrReturnEmptyString();
        }

        public string OfficeCloudStorageServiceDisplayName => BreakOrReturnEmptyString();

        public string OfficeCloudStorageServiceLearnMoreUrl => BreakOrReturnEmptyString();

        public string OfficeCloudStorageServiceManageUrl => BreakOrReturnEmptyString();

        public string OfficeCloudStorageServiceUrl16X16 => BreakOrReturnEmptyString();

        public string OfficeCloudStorageServiceUrl20X20 => BreakOrReturnEmptyString();

        public string OfficeCloudStorageServiceUrl24X24 => BreakOrReturnEmptyString();

        public string OfficeCloudStorageServiceUrl32X32 => BreakOrReturnEmptyString();

        public string OfficeCloudStorageServiceUrl40X40 => BreakOrReturnEmptyString();

        public string OfficeCloudStorageServiceUrl48X48 => BreakOrReturnEmptyString();

        public string IpcFailureText => BreakOrReturnEmptyString();
        public string IpcFailureCaption => BreakOrReturnEmptyString();

        /// <summary>
        /// Single point that every member routes through, so changing it changes all values at
        /// once.
        /// </summary>
        private static string BreakOrReturnEmptyString() => Debugging.BreakOrReturnEmptyString();
    }
}
