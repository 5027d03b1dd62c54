/*
 * Produces collision-free ("safety") names for folders and files that are about to be created
 * under a parent. Each call wraps the caller's fast changeset cache in a new FastSafetyNameService
 * and delegates to it. No cache or per-call state is kept between calls, so the result always
 * reflects the cache that was passed in.
 */
using Common.Logging;
using Core.Services;
using Sync.SyncEngine;

namespace Sync.Services
{
    public class FastSafetyNameGenerator : IFastSafetyNameGenerator
    {
        private readonly ILogger _logger;
        private readonly ISafeIoService _safeIoService;

        public FastSafetyNameGenerator(ILogger logger, ISafeIoService safeIoService)
        {
            _logger = logger;
            _safeIoService = safeIoService;
        }

        public string GetSafetyFolderName(string folderName, long parentId, string parentPath, IFastChangesetCache fastChangesetCache)
        {
            return CreateFastSafetyNameService(fastChangesetCache).GetSafetyFolderName(folderName, parentId, parentPath);
        }

        public string GetSafetyFileName(string fileName, long parentId, string parentPath, IFastChangesetCache fastChangesetCache)
        {
            return CreateFastSafetyNameService(fastChangesetCache).GetSafetyFileName(fileName, parentId, parentPath);
        }

        /// <summary>
        /// A fresh service is built on every call so that its existence check is bound to this
        /// particular cache; the logger and safe-IO service are shared by all of them.
        /// </summary>
        private FastSafetyNameService CreateFastSafetyNameService(IFastChangesetCache fastChangesetCache)
        {
            return new FastSafetyNameService(_logger, _safeIoService, fastChangesetCache);
        }
    }
}
