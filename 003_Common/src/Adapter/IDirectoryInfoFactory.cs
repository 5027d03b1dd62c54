/*
 * Builds IDirectoryInfo wrappers for a path; the Try form reports success through its bool result.
 */
using System;

namespace Common.Adapter
{
    public interface IDirectoryInfoFactory
    {
        [Obsolete("Use TryGetNewDirectoryInfo(string path, out IDirectoryInfo directoryInfo) instead.")]
        IDirectoryInfo NewDirectoryInfo(string path);

        bool TryGetNewDirectoryInfo(string path, out IDirectoryInfo directoryInfo);
    }
}
