/*
 * Turns one IFileSystemInfo into an IFileSystemEntryAnalysis holding its flags.
 */
using Common.Adapter;

namespace Core.Services
{
    public interface IFileSystemEntryAnalyzer
    {
        IFileSystemEntryAnalysis Analyze(IFileSystemInfo fileSystemInfo);
    }
}
