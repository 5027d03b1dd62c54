/*
 * Throws PathTooLongException when a path reaches a length limit, 260 characters for files and 248
 * for directories; a null path passes unchecked.
 */
using System.IO;

namespace Common.Adapter.PathTooLongValidator
{
    public class PathTooLongValidator : IPathTooLongValidator
    {
        private const int MaxFilePathLength = 260;
        private const int MaxDirPathLength = 248;

        public void ValidatePathLength(string path)
        {
            if (path == null)
                return;

            // Only a path naming an existing file gets the file limit; any other path, including a
            // file not yet created, meets the tighter directory limit, so a 250-character new file
            // path throws.
            if (File.Exists(path))
            {
                // The test is >=, so exactly 260 characters already fails and 259 is the longest
                // accepted.
                if (path.Length >= MaxFilePathLength)
                    throw new PathTooLongException();
            }
            else
            {
                if (path.Length >= MaxDirPathLength)
                    throw new PathTooLongException();
            }   
        }

        public void ValidateFilePathLength(string path)
        {
            if (path == null)
                return;

            if (path.Length >= MaxFilePathLength)
                throw new PathTooLongException();
        }

        public void ValidateDirPathLength(string path)
        {
            if (path == null)
                return;

            if (path.Length >= MaxDirPathLength)
                throw new PathTooLongException();
        }
    }
}
