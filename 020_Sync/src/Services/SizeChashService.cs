/*
 * Entry point for items whose size or Chash changed. A folder is reported as succeeded with no
 * work done, and a file is passed to the file service. Any exception is logged with the item kind
 * and name, then rethrown unchanged.
 */
using Common.Logging;
using Sync.Synchronization;

namespace Sync.Services;

public class SizeChashService : ISizeChashService
{
    private readonly ILogger _logger;
    private readonly ISizeChashFileService _sizeChashFileService;

    public SizeChashService(
        ILogger logger,
        ISizeChashFileService sizeChashFileService)
    {
        _logger = logger;
        _sizeChashFileService = sizeChashFileService;
    }

    public async Task<SyncOperationResult> HandleChangedSizeChash(SyncPassWorkItem item, CancellationToken ct)
    {
        try
        {
            if (item.ApiMember.IsFolder)
            {
                // A folder's own size and Chash are not acted on here.
                return new SyncOperationResult { OperationExecutionResult = Common.Enumerations.OperationExecutionResult.Succeeded };
            }

            return await _sizeChashFileService.HandleFile(item, ct);
        }
        catch (Exception e)
        {
            _logger.Error("HandleChangedSizeChash for {0} '{1}' failed", item.ApiMember.IsFolder ? "folder" : "file", item.ApiMember.Name, e);
            throw;
        }
    }
}
