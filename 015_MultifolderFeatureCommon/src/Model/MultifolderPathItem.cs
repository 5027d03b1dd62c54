/*
 * Represents a multifolder's local root as an ISyncFolder, with a .cache subfolder for downloads
 * and checks on the path it was given.
 */
using Common.Adapter;
using Core.Sync;
using System.IO;

namespace MultifolderFeature.Common.Model
{ 
    public class MultifolderPathItem : ISyncFolder
    {
        private readonly IDirectory _directory;

        public MultifolderPathItem(string syncFolderPath, IDirectory directory)
        {
            SyncFolderPath = syncFolderPath;
            _directory = directory;
        }

        public string SyncFolderPath { get; }
        public string DownloadsFolderPath => Path.Combine(SyncFolderPath, ".cache");

        public bool Exists() => _directory.Exists(SyncFolderPath);

        /// <summary>
        /// False for a null or empty path, as when CreateByLuid finds no record for the luid.
        /// </summary>
        public bool IsInitialized() => !string.IsNullOrEmpty(SyncFolderPath);
        /// <summary>
        /// Ordinal, case-sensitive comparison of the whole string.
        /// </summary>
        public bool IsRoot(string path) => SyncFolderPath.Equals(path);

    }
}
