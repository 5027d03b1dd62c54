/*
 * Copies a list of new items one at a time and builds a CameraUploadTransferResult with the
 * success count and a final status. Before each file, the invariant checker verifies space for
 * that file and that the user is logged in and the temp folder exists. Some failures end the whole
 * import with a specific status: cancellation, a disconnected device, or a lack of space.
 * Comparison, conflict and unexpected errors only skip the current file, and the loop goes on.
 * After each success, progress is broadcast and stored in the state holder.
 */
using App.Core.CameraUpload.Models;
using Common.Extensions;
using Common.Logging;
using WpdNet.Lib.Exception;

using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.CameraUpload
{
    public class CameraUploadTransferManager : ICameraUploadTransferManager
    {
        private readonly ICameraUploadEventManager _eventManager;
        private readonly ILogger _logger;
        private readonly ICameraUploadFileTransferor _fileTransferor;
        private readonly ICameraUploadPreparer _preparer;
        private readonly ICameraUploadStateHolder _cameraUploadStateHolder;
        private readonly ICameraUploadTransferManagerInvariantChecker _invariantChecker;
        
        public CameraUploadTransferManager(
            ICameraUploadEventManager eventManager,
            ILogger logger,
            ICameraUploadFileTransferor fileTransferor,
            ICameraUploadPreparer preparer, 
            ICameraUploadStateHolder cameraUploadStateHolder,
            ICameraUploadTransferManagerInvariantChecker invariantChecker)
        {
            _eventManager = eventManager;
            _logger = logger;
            _fileTransferor = fileTransferor;
            _preparer = preparer;
            _cameraUploadStateHolder = cameraUploadStateHolder;
            _invariantChecker = invariantChecker;
        }

        public async Task<CameraUploadTransferResult> ImportFiles(
            IList<FileEntry> newItems,
            ImportParameters parameters,
            CancellationToken ct)
        {
            // TotalItemCount is set before validation, so even a rejected call reports how many
            // items were passed in. A null list counts as zero.
            var result = new CameraUploadTransferResult
            {
                SuccessfullyImportedItems = 0,
                TotalItemCount = newItems?.Count ?? 0,
            };

            var tempFolder = _preparer.GetTempFolderPath();
            _preparer.CreateHiddenFolderIfNotExists(tempFolder);
            if(AnyImportFilesParametersInvalid(newItems, parameters, tempFolder))
            {
                // Invalid input returns with Status left at the enum's default value and zero
                // items imported.
                return result;
            }
            
            for (var i = 0; i < newItems.Count; i++)
            {
                var newFile = newItems.ElementAt(i);
                // Each file is checked on its own against current free space. Already copied files
                // have reduced that space, so this catches a drive filling up during the import.
                if (_invariantChecker.NotEnoughSpaceAvailable(newFile))
                {
                    return ReturnWithStatus(result, CameraUploadTransferResultStatus.NotEnoughSpace);
                }
                
                if (_invariantChecker.BadImportConditionsApply(tempFolder))
                {
                    return ReturnWithStatus(result, CameraUploadTransferResultStatus.FatalError);
                }
                
                try
                {
                    await _fileTransferor.Transfer(newFile, tempFolder, parameters, ct);
                    
                    // Progress is counted and broadcast only after Transfer returns without
                    // throwing.
                    result.SuccessfullyImportedItems++;
                    _eventManager.BroadcastImportProgress(result);
                    _cameraUploadStateHolder.SetSuccessfullyImportedItemCount(result.SuccessfullyImportedItems);
                }
                catch (System.OperationCanceledException)
                {
                    // The following catches, for cancellation, disconnection and lack of space,
                    // end the whole import and keep the count reached so far.
                    return ReturnWithStatus(result, CameraUploadTransferResultStatus.Cancelled);
                }
                catch (WpdNotConnectedException)
                {
                    return ReturnWithStatus(result, CameraUploadTransferResultStatus.DeviceNotConnected);
                }
                catch(WpdNotEnoughSpaceException e)
                {
                    _logger.Error("Not enough space to import file '" + newFile.RelativePath + "'", e);
                    return ReturnWithStatus(result, CameraUploadTransferResultStatus.NotEnoughSpace);
                }
                catch (CameraUploadFileComparasionException e)
                {
                    _logger.Error("ImportFiles failed to compare with local file for file '" + newFile.RelativePath + "'", e);
                }
                catch (CameraUploadConflictResolverException e)
                {
                    _logger.Error("ImportFiles failed to resolve conflict for file '" + newFile.RelativePath + "'", e);
                }
                catch (System.Exception e)
                {
                    _logger.Warn("ImportFiles failed unexpectedly for '" + newFile.ItemId + "'", e);
                }
            }

            return ReturnWithStatus(result, CameraUploadTransferResultStatus.Finished);
        }

        private CameraUploadTransferResult ReturnWithStatus(CameraUploadTransferResult result, CameraUploadTransferResultStatus status)
        {
            result.Status = status;
            return result;
        }

        /// <summary>
        /// Rejects an empty or null list, a blank import folder, a missing device, or a blank temp
        /// folder. The null-conditional operators keep a null importParameters from throwing.
        /// </summary>
        private static bool AnyImportFilesParametersInvalid(IList<FileEntry> filesToImport, ImportParameters importParameters, string tempFolder)
        {
            return filesToImport.IsNullOrEmpty()
                || string.IsNullOrWhiteSpace(importParameters?.ImportFolderPath)
                || importParameters?.LoadedWpd is null
                || string.IsNullOrWhiteSpace(tempFolder);
        }
    }
}
