/*
 * Resolves the local paths camera upload works with. The per-device import folder is the camera
 * upload root joined with the resolver's folder name; the temp folder path comes straight from the
 * path provider. It also creates folders on demand and marks each newly created one Hidden, System
 * and NotContentIndexed.
 */
using System;
using Common.Adapter;
using Common.Logging;
using Core.CameraUpload;

namespace App.Core.CameraUpload
{
    public class CameraUploadPreparer : ICameraUploadPreparer
    {
        readonly ICameraUploadFolderNameResolver _folderNameResolver;
        readonly ICameraUploadFolderPathProvider _folderPathProvider;
        readonly IDirectoryInfoFactory _directoryInfoFactory;
        readonly IPath _path;
        readonly IDirectory _directory;
        readonly ILogger _logger;

        public CameraUploadPreparer(ICameraUploadFolderNameResolver folderNameResolver,
            IDirectoryInfoFactory directoryInfoFactory,
            ICameraUploadFolderPathProvider folderPathProvider, IPath path, IDirectory directory, ILogger logger)
        {
            _folderNameResolver = folderNameResolver;
            _folderPathProvider = folderPathProvider;
            _directoryInfoFactory = directoryInfoFactory;
            _path = path;
            _directory = directory;
            _logger = logger;
        }

        public string GetImportFolderPath(ImportableDevice device)
        {
            // The resolver throws ArgumentException when the device's name, id and serial number
            // are all blank, and that exception reaches the caller unchanged.
            string cameraUploadName = _folderNameResolver.GetCameraUploadImportFolderName(device);
            var rootPath = _folderPathProvider.GetLocalCameraUploadFolderPath();
            return _path.Combine(rootPath, cameraUploadName);
        }

        public string GetTempFolderPath()
        {
            return _folderPathProvider.GetTempFolderPath();
        }

        public void CreateHiddenFolderIfNotExists(string path)
        {
            // Attributes are set only when this call creates the folder; an existing folder keeps
            // its attributes.
            if (!_directory.Exists(path))
            {
                _directory.CreateDirectory(path);
                HideFolderFromSync(path);
            }
        }

        private void HideFolderFromSync(string path)
        {
            try
            {
                var directoryInfo = _directoryInfoFactory.NewDirectoryInfo(path);
                // OR-ing keeps the folder's current attributes and adds the three flags.
                directoryInfo.Attributes = directoryInfo.Attributes | System.IO.FileAttributes.Hidden | System.IO.FileAttributes.System | System.IO.FileAttributes.NotContentIndexed;
            }
            catch (Exception e)
            {
                // A failure here is logged and swallowed, leaving the folder created but without
                // the added attributes.
                _logger.Warn($"Failed to set attribute to folder '{path}'", e);
            }
        }
    }
}
