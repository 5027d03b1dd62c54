/*
 * Checks member names and paths against the platform's invalid file-name characters, against fixed
 * length limits of 255 for file names and 247 for folder names, and against a name hash recomputed
 * by the hash sync service. The character set is captured once at construction, and each check is
 * an independent predicate.
 */
using System;
using System.IO;
using Core.Services;

namespace Sync.Services
{
    public partial class MemberNameValidator : IMemberNameValidator
    {
        private const int MaxFileNameLength = 255;
        private const int MaxFolderNameLength = 247;

        private readonly IHashSyncService _hashSyncService;
        public readonly char[] InvalidFileNameChars;

        public MemberNameValidator(IHashSyncService hashSyncService)
        {
            _hashSyncService = hashSyncService;
            InvalidFileNameChars = Path.GetInvalidFileNameChars();
        }

        public bool SymbolsInNameAreValid(string name) => !FilenameHasInvalidSymbols(name);

        private bool FilenameHasInvalidSymbols(string name) => name.IndexOfAny(InvalidFileNameChars) >= 0;

        public bool SymbolsInFullPathAreValid(string path)
        {
            var nodes = path.Split('\\');

            // The loop starts at index 1, so the first segment is not tested (for example the 'C:'
            // root in 'C:\A\b.txt'); every later segment is.
            for (var i = 1; i < nodes.Length; i++)
            {
                if (FilenameHasInvalidSymbols(nodes[i]))
                    return false;
            }

            return true;
        }

        public bool FileNameLengthIsValid(string filename) => filename.Length <= MaxFileNameLength;

        public bool FolderNameLengthIsValid(string foldername) => foldername.Length <= MaxFolderNameLength;

        /// <summary>
        /// A null nhash counts as valid; otherwise the stored value must equal the hash recomputed
        /// from the name.
        /// </summary>
        public bool NhashForNameIsValid(string nhash, string name) =>
            nhash == null || nhash == _hashSyncService.GetNhashString(name);
    }
}
