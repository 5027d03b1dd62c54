/*
 * Declares length checks for paths in general, for file paths and for directory paths.
 */
namespace Common.Adapter.PathTooLongValidator
{
    public interface IPathTooLongValidator
    {
        void ValidatePathLength(string path);

        void ValidateFilePathLength(string path);

        void ValidateDirPathLength(string path);
    }
}
