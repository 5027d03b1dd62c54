/*
 * Extends IProgress<int> with an int ProgressChanged event, mirroring IDownloadProgress.
 */
using System;

namespace Core.Services
{
    public interface IUploadProgress : IProgress<int>
    {
        event EventHandler<int> ProgressChanged;
    }
}
