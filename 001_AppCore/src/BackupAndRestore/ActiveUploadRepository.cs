/*
 * Persists the single in-progress upload record as JSON in a per-account file under the
 * application's repositories folder. Save overwrites that file, TryLoad fills Item from it, and
 * Delete removes it and clears Item. Each call rebuilds the path from the current user, so it
 * follows whichever account is current at call time.
 */
using System;
using System.IO;
using Common.Adapter;
using Common.Logging;
using Common.Services.AppService;
using Common.UserManagement;

namespace App.Core.BackupAndRestore
{
    public class ActiveUploadRepository : IActiveUploadRepository
    {
        private readonly ILogger _logger;
        private readonly IJsonConvert _jsonConvert;
        private readonly IAppService _appService;
        private readonly IUserCache _userCache;
        private readonly IFile _file;

        private const string ActiveUploadFileName = "active_upload.json";

        public ActiveUploadRepository(
           ILogger logger,
           IJsonConvert jsonConvert,
           IAppService appService,
           IUserCache userCache,
           IFile file
       )
        {
            _logger = logger;
            _jsonConvert = jsonConvert;
            _appService = appService;
            _userCache = userCache;
            _file = file;
        }

        public void Save(BackupItem backupItem)
        {
            var filePath = GetActiveUploadFilePath();
            var fileContent = _jsonConvert.SerializeObject(backupItem);

            // WriteAllText replaces any earlier record, so at most one upload is tracked per
            // account.
            _file.WriteAllText(filePath, fileContent);
        }

        public bool TryLoad()
        {
            var filePath = GetActiveUploadFilePath();
            if(!_file.Exists(filePath))
            {
                return false;
            }

            try
            {
                var fileContent = _file.ReadAllText(filePath);
                // A null result from deserialization is stored in Item and reported as false.
                Item = _jsonConvert.DeserializeObject<BackupItem>(fileContent);

                return Item != null;
            }
            catch(Exception e)
            {
                // Read and parse failures are logged and reported as no record. In that case Item
                // keeps whatever it held before.
                _logger.Warn("Failed to load the active upload file", e);
                
                return false;
            }
        }

        public BackupItem Item { get; private set; }

        private string GetActiveUploadFilePath()
        {
            return Path.Combine(
                _appService.LocalApplicationDataRepositoriesFolderPath,
                _userCache.GetCurrentUser().Account,
                ActiveUploadFileName
            );
        }

        public void Delete()
        {
            var filePath = GetActiveUploadFilePath();
            try
            {
                _file.Delete(filePath);
            }
            catch(Exception e)
            {
                // Delete failures are only logged; Item is still cleared, yet the file may remain
                // and be loaded again by the next TryLoad.
                _logger.Warn("Failed to delete the active upload file", e);
            }
            Item = null;
        }
    }
}
