/*
 * Exposes a FilesystemChanged event and a method that raises it.
 */
using System;

namespace Sync.Services;

public interface IFileSystemService
{
    event EventHandler<EventArgs> FilesystemChanged;
    void RaiseFilesystemChangedEvent();
}
