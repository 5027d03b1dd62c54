/*
 * Adds no behavior of its own; it passes the logger, request size service, task, API service and
 * sync upload progress straight to BaseUploadService.
 */
using Common.Adapter;
using Common.Logging;
using Core.API;
using Core.Services;

namespace Sync.Services
{
    public class SyncUploadService : BaseUploadService, ISyncUploadService
    {
        public SyncUploadService(ILogger logger, IUploadRequestSizeService uploadRequestSizeService, ITask task,
            IApiService apiService, ISyncUploadProgress syncUploadProgress) : base(
            logger, uploadRequestSizeService, task, apiService, syncUploadProgress)
        {
        }
    }
}
