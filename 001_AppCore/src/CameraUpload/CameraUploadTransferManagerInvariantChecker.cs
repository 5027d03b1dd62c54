/*
 * Supplies the per-file checks that the transfer manager runs before each copy: enough free space
 * for that single file, and conditions that make continuing pointless.
 */
using App.Core.CameraUpload.Models;
using Common.Adapter;

namespace App.Core.CameraUpload
{
    public class CameraUploadTransferManagerInvariantChecker : ICameraUploadTransferManagerInvariantChecker
    {
        private readonly ICameraUploadSizeChecker _cameraUploadSizeChecker;
        private readonly ICameraUploadPreflightChecker _cameraUploadPreflightChecker;
        private readonly IDirectory _directory;

        public CameraUploadTransferManagerInvariantChecker(
            ICameraUploadSizeChecker cameraUploadSizeChecker,
            ICameraUploadPreflightChecker cameraUploadPreflightChecker,
            IDirectory directory)
        {
            _cameraUploadSizeChecker = cameraUploadSizeChecker;
            _cameraUploadPreflightChecker = cameraUploadPreflightChecker;
            _directory = directory;
        }

        public bool NotEnoughSpaceAvailable(FileEntry newFile)
        {
            // Wraps the one file in an array, so only its own size is compared with current free
            // space. Equal sizes count as not enough.
            return !_cameraUploadSizeChecker.HasEnoughSpace(new[] {newFile}).HasEnoughSpace;
        }

        /// <summary>
        /// Either a logged-out user or a missing temp folder counts as a bad condition.
        /// </summary>
        public bool BadImportConditionsApply(string tempFolder)
        {
            if (!_cameraUploadPreflightChecker.UserIsLoggedIn())
            {
                return true;
            }

            if (!_directory.Exists(tempFolder))
            {
                return true;
            }

            return false;
        }
    }
}
