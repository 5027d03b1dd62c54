/*
 * Exposes the user key file name and its full path, either the default one or one under a given
 * directory.
 */
namespace Core.Crypt
{
    public interface IUserKeyPathProvider
    {
        string FileName { get; }
        string FilePath { get; }
        string FilePathIn(string directoryPath);
    }
}
