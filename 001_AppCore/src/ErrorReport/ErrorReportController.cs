/*
 * Drives the error report workflow around one temporary folder. CollectDataForBugReport fills it,
 * DataIsWithinLimits checks its size, and SendPerMail or SaveLocally zip whatever it holds, so
 * collection has to run before either of them. PrepareTempPath and ClearTempPath both empty the
 * folder recursively, which clears leftovers from an earlier report.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using App.Core.Adapter;
using App.Core.Services;
using Common.Adapter;
using Common.Services.AppService;
using Common.Logging;
using Core.Services;

namespace App.Core.ErrorReport
{
    public class ErrorReportController : IErrorReportController
    {
        /// <summary>
        /// Limit in megabytes, compared with the size the folder size calculator reports for
        /// TempPath.
        /// </summary>
        private const double ErrorReportMaxSize = 70.0;
        private readonly IErrorReportBackupMetaData _errorReportBackupMetaData;
        private readonly IFileSystem _fileSystem;
        private readonly IAppService _appService;
        private readonly IFolderSizeCalculator _folderSizeCalculator;
        private readonly IErrorReportZipCreator _errorReportZipCreator;
        private readonly IErrorReportEmailSender _errorReportEmailSender;
        private readonly ITask _task;
        private readonly IErrorReportSensitiveDataRemover _errorReportSensitiveDataRemover;
        private readonly ISafeIoService _safeIoService;
        private readonly ILogger _logger;

        public ErrorReportController(IErrorReportBackupMetaData errorReportBackupMetaData, IFileSystem fileSystem,
            IAppService appService, IFolderSizeCalculator folderSizeCalculator, 
            IErrorReportZipCreator errorReportZipCreator, IErrorReportEmailSender errorReportEmailSender, 
            ITask task, IErrorReportSensitiveDataRemover errorReportSensitiveDataRemover, 
            ISafeIoService safeIoService, ILogger logger)
        {
            _errorReportBackupMetaData = errorReportBackupMetaData;
            _fileSystem = fileSystem;
            _appService = appService;
            _folderSizeCalculator = folderSizeCalculator;
            _errorReportZipCreator = errorReportZipCreator;
            _errorReportEmailSender = errorReportEmailSender;
            _task = task;
            _errorReportSensitiveDataRemover = errorReportSensitiveDataRemover;
            _safeIoService = safeIoService;
            _logger = logger;
        }

        /// <summary>
        /// The same folder under the system temp directory is used on every call, so separate
        /// reports share it until it is cleared.
        /// </summary>
        public string TempPath => Path.Combine(Path.GetTempPath(), "AppDataCopyForErrorlogZip");

        /// <summary>
        /// The comparison is strict: a folder measuring exactly 70 MB counts as over the limit.
        /// </summary>
        public bool DataIsWithinLimits => _folderSizeCalculator.GetSizeInMB(TempPath) < ErrorReportMaxSize;

        public void PrepareTempPath()
        {
            ClearTempPath();
        }

        public async Task SendPerMail()
        {
            // The single-argument zip call writes the zip into the parent of TempPath, not inside
            // the folder being zipped. A zip failure propagates before any mail is attempted.
            string attachment = await _errorReportZipCreator.CreateZipAsync(TempPath);
            var sendEmailSuccess = await _errorReportEmailSender.SendEmailWithAttachmentAsync(attachment);
            // The two-second pause runs even when sending failed; a failed send is logged and then thrown.
            await _task.Delay(TimeSpan.FromSeconds(2));
            _logger.Info($"sent error report per email: {sendEmailSuccess}.");
            if (!sendEmailSuccess)
            {
                throw new InvalidOperationException("Sending the error report per email failed.");
            }
        }

        public async Task SaveLocally(string selectedPath)
        {
            // Here the zip goes into selectedPath. Exceptions from zip creation propagate to the
            // caller.
            await _errorReportZipCreator.CreateZipAsync(TempPath, selectedPath);
            _logger.Info("create error log locally done.");
        }

        public async Task CollectDataForBugReport()
        {
            // Backup metadata is exported first. The local application data and, if present, the
            // log folder are then copied into the same folder. User keys are removed last, so both
            // copies are covered.
            await _errorReportBackupMetaData.Export(TempPath);
            _fileSystem.CopyDirectory(_appService.LocalApplicationDataFolderPath, TempPath);

            var logDirectory = Path.Combine(_appService.ProgramDataAppPath, "Logs");
            if (_safeIoService.DirectoryExists(logDirectory))
            {
                _fileSystem.CopyDirectory(logDirectory, TempPath);
            }
            _errorReportSensitiveDataRemover.RemoveSensitiveData(TempPath);
        }

        public void ClearTempPath()
        {
            _safeIoService.DeleteFolder(TempPath, true);
        }
    }
}
