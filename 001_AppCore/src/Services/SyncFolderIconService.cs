/*
 * Gives a sync folder its custom icon. A desktop.ini is written inside the folder with an icon
 * file and icon index chosen by whether Windows is version 10 or later. The ini file is then
 * marked Hidden and System, and the folder is marked ReadOnly so that the Windows shell applies
 * the ini file.
 */
using System;
using System.IO;
using Common.Logging;
using Common.Services;
using Common.Services.AppService;
using Common.Services.OperationSystemService;
using Core.Services;

namespace App.Core.Services
{
    public class SyncFolderIconService : ISyncFolderIconService
    {
        private readonly IOperationSystemService _operationSystemService;
        private readonly IAppService _appService;
        private readonly ILogger _logger;
        private readonly ISafeIoService _safeIoService;
        private readonly IWritePrivateProfileStringDllImport _writePrivateProfileStringDllImport;

        public SyncFolderIconService(ILogger logger,
            IOperationSystemService operationSystemService, IAppService appService,
            ISafeIoService safeIoService, IWritePrivateProfileStringDllImport writePrivateProfileStringDllImport)
        {
            _operationSystemService = operationSystemService;
            _appService = appService;
            _logger = logger;
            _safeIoService = safeIoService;
            _writePrivateProfileStringDllImport = writePrivateProfileStringDllImport;
        }

        public void CreateSyncIconFolder(string syncFolderPath)
        {
            CreateDesktopIniFile(syncFolderPath);
            // The ReadOnly attribute on a folder is what makes Windows Explorer read its
            // desktop.ini, so this step follows writing the file.
            _safeIoService.SetDirectoryAttributes(syncFolderPath, FileAttributes.ReadOnly);
        }

        private void CreateDesktopIniFile(string syncFolderPath)
        {
            var desktopIniPath = Path.Combine(syncFolderPath, "desktop.ini");

            try
            {
                // Windows 10 or later and older versions use different icon files and different
                // index writers.
                if (_operationSystemService.IsWin10OrGreater())
                {
                    _writePrivateProfileStringDllImport.WriteIconFile(_appService.SyncFolderIconWin10Path,
                        desktopIniPath);
                    _writePrivateProfileStringDllImport.WriteIconIndexGreaterWin10(desktopIniPath);
                }
                else
                {
                    _writePrivateProfileStringDllImport.WriteIconFile(_appService.SyncFolderIconWin8Path,
                        desktopIniPath);
                    _writePrivateProfileStringDllImport.WriteIconIndexLessWin10(desktopIniPath);
                }
            }
            catch (Exception ex)
            {
                _logger.Info("Failed to write desktop.ini file", ex);
            }

            // This runs outside the try, so the attributes are set even after a failed write.
            _safeIoService.SetFileAttributes(desktopIniPath, FileAttributes.Hidden | FileAttributes.System);
        }
    }
}
