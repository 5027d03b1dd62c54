/*
 * Copies one device item into the import folder in two stages. GetFinalPath maps the item's
 * relative path under the import folder, and Transfer refuses any result that resolves outside it.
 * The item is then copied from the device to a randomly named temp file, and the temp file is
 * stamped with the device modification time. Finally the temp file is moved into place, or handed
 * to the conflict resolver when a file already exists at the target. A failed copy deletes the
 * temp file where it can and then throws, so the caller sees an exception rather than a false
 * result.
 */
using App.Core.CameraUpload.Models;
using Common.Adapter;
using Common.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using WpdNet.Lib.Services;

namespace App.Core.CameraUpload
{
    public class CameraUploadFileTransferor : ICameraUploadFileTransferor
    {
        private readonly IPath _path;
        private readonly IWpdManager _wpdManager;
        private readonly IFile _file;
        private readonly IDirectory _directory;
        private readonly ICameraUploadConflictResolver _conflictResolver;
        private readonly ILogger _logger;

        public CameraUploadFileTransferor(
            IPath path, 
            IWpdManager wpdManager, 
            IFile file, 
            IDirectory directory,
            ICameraUploadConflictResolver conflictResolver,
            ILogger logger)
        {
            _path = path;
            _wpdManager = wpdManager;
            _file = file;
            _directory = directory;
            _conflictResolver = conflictResolver;
            _logger = logger;
        }

        /// <summary>
        /// The leading separator is trimmed because Combine would otherwise discard the import
        /// folder and return the relative path as rooted.
        /// </summary>
        public string GetFinalPath(string importFolderPath, FileEntry newItem)
        {
            var relativePath = newItem.RelativePath.TrimStart(System.IO.Path.DirectorySeparatorChar);
            return _path.Combine(importFolderPath, relativePath);
        }

        public async  Task Transfer(
            FileEntry newItem, 
            string tempFolder, 
            ImportParameters parameters,
            CancellationToken ct)
        {
            _logger.Info($"CameraUploadFileTransferor: tranfer file {newItem.RelativePath}. Id : {newItem.ItemId}, Size: {newItem.Size}, Mtime: {newItem.Mtime}");
            var finalPath = GetFinalPath(parameters.ImportFolderPath, newItem);
            // Guards against relative paths that climb out of the folder. For example,
            // "..\..\x.jpg" combined under the import folder resolves above it and is rejected
            // before anything is copied.
            if (!IsInsideFolder(parameters.ImportFolderPath, finalPath))
            {
                throw new Exception("CameraUploadFileTransferor: target path is outside the import folder");
            }

            // The copy lands under a random name in the temp folder, so a partial or failed copy
            // never appears at the final path.
            var tempFilePath = _path.Combine(tempFolder, _path.GetRandomFileName());
            var success = await _wpdManager.CopyFromDeviceToPathAsync(
                    parameters.LoadedWpd.WpdItem, 
                    newItem.ItemId, 
                    tempFilePath, 
                    ct);
            if (!success)
            {
                // Removes whatever the failed copy left behind before throwing, so the temp folder
                // does not keep half-written files.
                TryRemoveTempFile(tempFilePath);
                throw new Exception("CameraUploadFileTransferor: CopyFromDeviceToPathAsync failed");
            }

            // The timestamp is set on the temp file before the move or conflict step, so the final
            // file and the conflict resolver both see the device time.
            if(newItem.Mtime != null)
            {
                _file.SetLastWriteTime(tempFilePath, newItem.Mtime.Value);
            }

            // A free target gets a plain move, creating any missing subfolders first. An existing
            // target goes to the conflict resolver, which receives the temp file, the target and
            // the device time.
            if (_file.Exists(finalPath) == false)
            {
                var finalDirectory = _path.GetDirectoryName(finalPath);
                if (_directory.Exists(finalDirectory) == false)
                {
                    _directory.CreateDirectory(finalDirectory);
                }

                _file.Move(tempFilePath, finalPath);
            }
            else
            {
                _conflictResolver.ResolveConflict(tempFilePath, finalPath, newItem.Mtime);
            }
        }

        /// <summary>
        /// Both paths are made absolute, and the folder gets a trailing separator before the prefix
        /// test. Without it, "C:\Import" would also match "C:\Imports\a.jpg". The comparison
        /// ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folderPath, string filePath)
        {
            var fullFolder = System.IO.Path.GetFullPath(folderPath);
            if (!System.IO.Path.EndsInDirectorySeparator(fullFolder))
            {
                fullFolder += System.IO.Path.DirectorySeparatorChar;
            }
            var fullFile = System.IO.Path.GetFullPath(filePath);
            return fullFile.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Any error while deleting is swallowed, so the exception that Transfer throws next is the
        /// copy failure and not a cleanup error.
        /// </summary>
        private void TryRemoveTempFile(string tempFilePath)
        {
            try
            {
                if(_file.Exists(tempFilePath))
                {
                    _file.Delete(tempFilePath);
                }
            }
            catch(Exception)
            {

            }
        }
    }
}
