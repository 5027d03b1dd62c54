/*
 * Wraps drive details: file system format, available free space, name and drive type.
 */
using System.IO;

namespace Common.Adapter
{
    [Infrastructure.NoIocRegistrationRequired]
    public interface IDriveInfo
    {
        string DriveFormat { get; }

        long AvailableFreeSpace { get; }

        string Name { get; }

        DriveType DriveType { get; }
    }
}
