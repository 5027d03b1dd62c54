/*
 * Wraps Win32 file calls: looking up a path's link count and the high and low halves of its file
 * index, and making a file sparse.
 */
using Common.Infrastructure;

namespace Common.Adapter
{
    public interface IWin32FileApi
    {
        IWin32FileInformation GetFileInformationByPath(string path);

        void ConvertToSparseFile(string path);
    }

    [NoIocRegistrationRequired]
    public interface IWin32FileInformation
    {
        string Path { get; }

        uint NumberOfLinks { get; }

        uint FileIndexHigh { get; }

        uint FileIndexLow { get; }
    }
}
