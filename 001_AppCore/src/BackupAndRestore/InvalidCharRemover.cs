/*
 * Strips the characters the platform forbids in file names, either from a single name or from each
 * part of a path.
 */
namespace App.Core.BackupAndRestore
{
    public class InvalidCharRemover : IInvalidCharRemover
    {
        private static readonly char[] InvalidFileNameChars = Path.GetInvalidFileNameChars();

        public string RemoveInvalidFileNameChars(string fileName)
        {
            return new string(fileName.Where(c => !InvalidFileNameChars.Contains(c)).ToArray());
        }

        public string RemoveInvalidRelativePathChars(string relativePath)
        {
            // Empty parts are kept, so a leading or doubled separator survives. On Windows, where
            // ':' is invalid in names, "C:/Docs" becomes "C\Docs".
            var parts = relativePath.Split('/', '\\').Select(RemoveInvalidFileNameChars);
            return string.Join(Path.DirectorySeparatorChar, parts);
        }
    }
}
