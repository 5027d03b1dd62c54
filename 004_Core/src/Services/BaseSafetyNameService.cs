using System.IO;
using Common.Logging;

namespace Core.Services
{
    /// <summary>
    /// Finds a name under a parent that neither the disk nor the derived class's members hold:
    /// the name itself when free, else the name with " (1)", " (2)" and so on, put before a
    /// file's extension.
    /// </summary>
    public abstract class BaseSafetyNameService : IBaseSafetyNameService
    {
        private readonly ILogger _logger;
        private readonly ISafeIoService _safeIoService;

        protected BaseSafetyNameService(ILogger logger, ISafeIoService safeIoService)
        {
            _logger = logger;
            _safeIoService = safeIoService;
        }

        /// <summary>
        /// Whether a member with this name is already known under the parent.
        /// </summary>
        protected abstract bool HasExistingLocalMember(string name, long parentId);

        public string GetSafetyFolderPath(string folderName, long parentId, string parentPath) =>
            Path.Combine(parentPath, GetSafetyFolderName(folderName, parentId, parentPath));

        public string GetSafetyFolderName(string folderName, long parentId, string parentPath) =>
            GetSafetyName(folderName, string.Empty, parentId, parentPath);

        public string GetSafetyFilePath(string fileName, long parentId, string parentPath) =>
            Path.Combine(parentPath, GetSafetyFileName(fileName, parentId, parentPath));

        public string GetSafetyFileName(string filename, long parentId, string parentPath) =>
            GetSafetyName(Path.GetFileNameWithoutExtension(filename), Path.GetExtension(filename), parentId, parentPath);

        private string GetSafetyName(string baseName, string extension, long parentId, string parentPath)
        {
            var name = baseName + extension;
            for (var counter = 1; IsTaken(name, parentId, parentPath); counter++)
            {
                name = $"{baseName} ({counter}){extension}";
            }

            _logger.Info($"Safety name for '{baseName}{extension}' in '{parentPath}': '{name}'");
            return name;
        }

        private bool IsTaken(string name, long parentId, string parentPath)
        {
            var path = Path.Combine(parentPath, name);
            return _safeIoService.FileExists(path) || _safeIoService.DirectoryExists(path) || HasExistingLocalMember(name, parentId);
        }
    }
}
