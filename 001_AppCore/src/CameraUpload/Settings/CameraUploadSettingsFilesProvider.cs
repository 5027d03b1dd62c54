/*
 * Loads and saves camera upload settings files as JSON for any type. Loading returns the caller's
 * default when the file is missing, deserializes to null, or fails to read or parse. Saving first
 * creates the camera upload folder and logs instead of throwing on failure.
 */
using System;
using Common.Adapter;
using Common.Logging;
using Core.Services;
using IFile = Common.Adapter.IFile;

namespace App.Core.CameraUpload.Settings
{
    public class CameraUploadSettingsFilesProvider : ICameraUploadSettingsFilesProvider
    {
        private readonly IFile _file;
        private readonly IJsonConvert _jsonConvert;
        private readonly ILogger _logger;
        private readonly ISafeIoService _safeIoService;
        private readonly ICameraUploadSettingsPathProvider _cameraUploadSettingsPathProvider;

        public CameraUploadSettingsFilesProvider(IFile file, IJsonConvert jsonConvert, ILogger logger, ISafeIoService safeIoService, ICameraUploadSettingsPathProvider cameraUploadSettingsPathProvider)
        {
            _file = file;
            _jsonConvert = jsonConvert;
            _logger = logger;
            _safeIoService = safeIoService;
            _cameraUploadSettingsPathProvider = cameraUploadSettingsPathProvider;
        }

        public T GetSettingsFile<T>(string path, T defaultResult)
        {
            try
            {
                if (_file.Exists(path))
                {
                    var fileContents = _file.ReadAllText(path);
                    var fileObject = _jsonConvert.DeserializeObject<T>(fileContents);

                    // A null result, such as a file holding JSON null, falls back to the default.
                    return fileObject ?? defaultResult;
                }
            }
            catch(Exception e)
            {
                // Failures are logged as warnings and the default is returned, so callers cannot
                // tell a broken file from a missing one.
                _logger.Warn("CameraUploadSettingsFilesProvider.GetSettingsFile failed", e);
            }

            return defaultResult;
        }
        public void SaveSettingsFile<T>(string path, T objectToSave)
        {
            try
            {
                // Always ensures the camera upload folder, not the folder of path, so a path
                // elsewhere gets no directory created.
                _safeIoService.EnsureDirectory(_cameraUploadSettingsPathProvider.GetCameraUploadFolderPath());
                _file.WriteAllText(path, _jsonConvert.SerializeObject(objectToSave));
            }
            catch(Exception e)
            {
                // Save errors are logged and swallowed, so the caller gets no signal.
                _logger.Error("CameraUploadSettingsFilesProvider.SaveSettingsFile failed", e);
            }
        }
    }
}
