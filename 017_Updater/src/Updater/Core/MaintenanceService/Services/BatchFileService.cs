/*
 * Replaces the running service executable by writing a temporary batch file and starting it
 * through a hidden cmd.exe. The batch stops the service, moves the downloaded file over the
 * current executable, restarts the service and then deletes itself. This way the file swap happens
 * after this process has stopped. Each batch line is logged as it is written.
 */
using System.Diagnostics;
using Updater.Common.Adapter;
using Updater.Common.Logging;
using Updater.Common.Services;
using Updater.Core.MaintenanceService.Adapter;
using Updater.Core.MaintenanceService.Constants;

namespace Updater.Core.MaintenanceService.Services
{
    public class BatchFileService : IBatchFileService
    {
        private readonly ILogger _logger;
        private readonly IMaintenanceServiceConstants _maintenanceServiceConstants;
        private readonly IPath _path;
        private readonly IProcessFactory _processFactory;
        private readonly IStreamWriterFactory _streamWriterFactory;
        private readonly IUTF8EncodingFactory _utf8EncodingFactory;
        private readonly ITempFolderPathProvider _tempFolderPathProvider;

        public BatchFileService(
            ILogger logger,
            IMaintenanceServiceConstants maintenanceServiceConstants,
            IPath path,
            IProcessFactory processFactory,
            IStreamWriterFactory streamWriterFactory,
            IUTF8EncodingFactory utf8EncodingFactory,
            ITempFolderPathProvider tempFolderPathProvider)
        {
            _logger = logger;
            _path = path;
            _processFactory = processFactory;
            _streamWriterFactory = streamWriterFactory;
            _utf8EncodingFactory = utf8EncodingFactory;
            _tempFolderPathProvider = tempFolderPathProvider;
            _maintenanceServiceConstants = maintenanceServiceConstants;
        }

        public void CreateAndExecuteBatchFile(string maintenanceServiceFileName)
        {
            // Only the part before the first dot is kept, so a random name like 'abcd1234.xyz'
            // becomes 'abcd1234.bat'.
            var batchFileName = _path.GetRandomFileName().Split('.')[0] + ".bat";

            var tempFolderPath = _tempFolderPathProvider.GetTempFolderPath();

            var batchPath = _path.Combine(tempFolderPath, batchFileName);

            _logger.Info("creating batch file for self update " + batchPath);

            var currentExePath = _processFactory.GetCurrentProcess().MainModuleFileName();
            // Passing false means no byte order mark is written, which cmd would otherwise read as
            // part of the first command.
            var utf8Encoding = _utf8EncodingFactory.New(false);

            _logger.Info("batch file:");
            using (var streamWriter = _streamWriterFactory.New(batchPath, false, utf8Encoding))
            {
                // Code page 65001 is UTF-8, which matches the file's encoding, so paths with
                // non-ASCII characters are read correctly.
                streamWriter.WriteLine("chcp 65001");
                _logger.Info("chcp 65001");

                // Stopping the service releases its executable so that the move below can
                // overwrite it.
                var stopServiceCommand = "net stop \"" + _maintenanceServiceConstants.ServiceName + "\"";
                streamWriter.WriteLine(stopServiceCommand);
                _logger.Info(stopServiceCommand);

                // /Y overwrites the running executable's path without asking for confirmation.
                var command = "move /Y \"" + maintenanceServiceFileName + "\" \"" + currentExePath + "\"";
                streamWriter.WriteLine(command);
                _logger.Info(command);

                var startServiceCommand = "net start \"" + _maintenanceServiceConstants.ServiceName + "\"";
                streamWriter.WriteLine(startServiceCommand);
                _logger.Info(startServiceCommand);

                var deleteBatchfileCommand = "del \"" + batchPath + "\"";
                streamWriter.WriteLine(deleteBatchfileCommand);
                _logger.Info(deleteBatchfileCommand);
            }

            _logger.Info("batch file end");

            _logger.Info("start batch file for self update " + batchPath);

            // /C runs the batch and then exits; /U makes built-in commands write Unicode when
            // their output goes to a pipe or a file.
            var info = new ProcessStartInfo("cmd.exe")
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false,
                Arguments = "/U /C @\"" + batchPath + "\""
            };

            // The batch is not waited on; its net stop will stop this service while the batch
            // keeps running.
            _processFactory.Start(info);
        }
    }
}
