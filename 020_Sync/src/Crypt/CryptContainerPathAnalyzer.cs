/*
 * Answers two questions about a folder path. The first is whether a crypt container may be created
 * there, which is left to the strategy the factory picks for that path. The second is whether the
 * path already lies inside a crypt container. That check walks up through the parents, asking the
 * sync data store first and, for paths the store lacks, the helper's luid-based container checks.
 */
using Common.Adapter;
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.Crypt
{
    public class CryptContainerPathAnalyzer : ICryptContainerPathAnalyzer
    {
        private readonly IValidPathStrategyFactory _validPathStrategyFactory;
        private readonly ICryptContainerPathAnalyzerHelper _cryptContainerPathAnalyzerHelper;
        private readonly ISyncDataStore _syncDataStore;
        private readonly IPath _path;

        public CryptContainerPathAnalyzer(IValidPathStrategyFactory validPathStrategyFactory,
            ICryptContainerPathAnalyzerHelper cryptContainerPathAnalyzerHelper, ISyncDataStore syncDataStore,
            IPath path)
        {
            _validPathStrategyFactory = validPathStrategyFactory;
            _cryptContainerPathAnalyzerHelper = cryptContainerPathAnalyzerHelper;
            _syncDataStore = syncDataStore;
            _path = path;
        }

        public bool CanCreateCryptContainer(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return false;
            }

            return _validPathStrategyFactory
                .GetValidPathStrategy(folderPath)
                .PathIsValid();
        }

        /// <summary>
        /// The nearest stored entry decides through IsCrypt, starting with the path itself, so a
        /// stored non-crypt parent gives false even below a crypt folder.
        /// </summary>
        public bool PathIsInExistingCryptContainer(string folderPath)
        {
            IReadonlyLocalMember foundLocalMember = _syncDataStore.GetEntryByPath(folderPath);
            var currentFolderPath = folderPath;
            while (foundLocalMember == null)
            {
                // Only paths that are missing from the store reach this luid-based check.
                if (_cryptContainerPathAnalyzerHelper.PathIsInCryptContainer(currentFolderPath))
                {
                    return true;
                }

                // The loop ends when some ancestor is found in the store. A path with no
                // stored ancestor walks to the root and answers false.
                currentFolderPath = _path.GetDirectoryName(currentFolderPath);
                if (currentFolderPath == null)
                {
                    return false;
                }

                foundLocalMember = _syncDataStore.GetEntryByPath(currentFolderPath);
            }

            return foundLocalMember.IsCrypt;
        }
    }
}
