using System;

namespace Sync.Services;

/// <summary>
/// Tells its subscribers (the sync state machine) that the watched file system changed.
/// </summary>
public class FileSystemService : IFileSystemService
{
    public event EventHandler<EventArgs> FilesystemChanged;

    public void RaiseFilesystemChangedEvent()
    {
        FilesystemChanged?.Invoke(this, EventArgs.Empty);
    }
}
