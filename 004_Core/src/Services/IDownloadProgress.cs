/*
 * Extends IProgress<int> with a ProgressChanged event that carries an int value.
 */
using System;

namespace Core.Services
{
    public interface IDownloadProgress : IProgress<int>
    {
        event EventHandler<int> ProgressChanged;
    }
}
