/*
 * Deletes the files directly inside the camera upload temp folder reported by the preparer;
 * subfolders are not entered. Failures never propagate: each deletion is tried on its own and
 * logged if it fails, and any other error ends the pass with a warning.
 */
using System;
using Common.Adapter;
using Common.Extensions;
using Common.Logging;

namespace App.Core.CameraUpload
{
    public class CameraUploadImportCleaner : ICameraUploadImportCleaner
    {
        private readonly IFile _file;
        private readonly IDirectory _directory;
        private readonly ILogger _logger;
        private readonly IPath _path;
        private readonly ICameraUploadPreparer _preparer;

        public CameraUploadImportCleaner(IFile file, IDirectory directory, ILogger logger, IPath path,
            ICameraUploadPreparer preparer)
        {
            _file = file;
            _directory = directory;
            _logger = logger;
            _path = path;
            _preparer = preparer;
        }

        public void CleanTempFiles()
        {
            try
            {
                var tempFolderPath = _preparer.GetTempFolderPath();
                if (!_directory.Exists(tempFolderPath))
                {
                    // A missing temp folder is not an error; there is simply nothing to clean.
                    return;
                }

                string[] filesToBeRemoved = _directory.GetFiles(tempFolderPath);
                if (filesToBeRemoved.IsNullOrEmpty())
                {
                    return;
                }

                foreach (var file in filesToBeRemoved)
                {
                    // The per-file try/catch means one file that cannot be deleted does not stop
                    // the remaining deletions.
                    SafeDeleteFile(tempFolderPath, file);
                }
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to cleanup camera upload files after import", e);
            }
        }

        private void SafeDeleteFile(string tempFolderPath, string file)
        {
            try
            {
                _file.Delete(_path.Combine(tempFolderPath, file));
            }
            catch (Exception)
            {
                // Only the file name is logged, not the exception, and the loop moves on to the
                // next file.
                _logger.Warn("Failed to delete camera upload temp file " + file);
            }
        }
    }
}
