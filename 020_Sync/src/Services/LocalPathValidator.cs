/*
 * Checks whether a local path exists on disk and whether it exists with exactly the given letter
 * case. The sync folder path is read from the current user each time it is used.
 */
using Common.Adapter;
using Common.UserManagement;
using System;

namespace Sync.Services
{
    public class LocalPathValidator : ILocalPathValidator
    {
        private readonly IDirectory _directory;
        private readonly IFile _file;
        private readonly ILocalPathNormalizer _localPathNormalizer;
        private readonly INtfsLetterCaseCorrector _ntfsLetterCaseCorrector;
        private readonly IUserCache _userCache;
        private string SyncFolderPath => _userCache.GetCurrentUser().SyncFolderPath;

        public LocalPathValidator(IFile file, IDirectory directory, IUserCache userCache,
            ILocalPathNormalizer localPathNormalizer, INtfsLetterCaseCorrector ntfsLetterCaseCorrector)
        {
            _file = file;
            _directory = directory;
            _userCache = userCache;
            _localPathNormalizer = localPathNormalizer;
            _ntfsLetterCaseCorrector = ntfsLetterCaseCorrector;
        }

        public bool ExistsCaseSensitive(string path)
        {
            if (!Exists(path))
            {
                return false;
            }

            // The normalized path is compared with its letter-case-corrected form using ordinal,
            // case-sensitive string equality.
            path = _localPathNormalizer.Normalize(path);
            string realPath = _ntfsLetterCaseCorrector.CorrectLetterCase(path);

            // When the path lies under the sync folder, that prefix is cut from both strings, so
            // only the part below the sync folder must match in case. Example: with sync folder
            // "C:\Sync", the path "C:\sync\Docs", stored on disk as "C:\Sync\Docs", compares
            // "\Docs" with "\Docs" and returns true.
            if (path.StartsWith(SyncFolderPath, StringComparison.OrdinalIgnoreCase))
            {
                path = RemoveFirstChars(path, SyncFolderPath.Length);
                realPath = RemoveFirstChars(realPath, SyncFolderPath.Length);
            }

            return realPath == path;
        }

        public bool Exists(string localPath)
        {
            return _file.Exists(localPath) || _directory.Exists(localPath);
        }

        private static string RemoveFirstChars(string str, int chars)
        {
            // A prefix longer than the string leaves an empty string instead of throwing.
            if (chars > str.Length)
            {
                return string.Empty;
            }
            return str.Substring(chars, str.Length - chars);
        }
    }
}
