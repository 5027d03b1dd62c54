/*
 * Tells whether two optional modification times count as changed.
 */
namespace App.Core.CameraUpload
{
    public interface ICameraUploadDateTimeComparer
    {
        bool ChangedByMtime(DateTime? mtime1, DateTime? mtime2);
    }
}
