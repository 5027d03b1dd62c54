/*
 * A download service for sync that adds nothing of its own. It passes its logger, API, request
 * size, task, progress, file stream and web exception dependencies to BaseDownloadService, and
 * exposes them under the ISyncDownloadService interface.
 */
using System.Security.Authentication;
using Common.Adapter;
using Common.Exceptions;
using Common.Logging;
using Core.API;
using Core.Services;
using Sync.Persistence;
using Sync.SyncEngine;

namespace Sync.Services
{
    public class SyncDownloadService : BaseDownloadService, ISyncDownloadService
    {
        public SyncDownloadService(
            ILogger logger,
            IApiService apiService,
            IDownloadRequestSizeService downloadRequestSizeService,
            ITask task,
            ISyncDownloadProgress syncDownloadProgress,
            IFileStreamFactory fileStreamFactory,
            IWebExceptionAnalyzer webExceptionAnalyzer)
            : base(logger, apiService, downloadRequestSizeService, task, syncDownloadProgress, fileStreamFactory,
                webExceptionAnalyzer)
        {
        }
    }
}
