/*
 * Finds a file name in a folder that doesn't clash.
 */
namespace App.Core.CameraUpload
{
    public interface ICameraUploadNonConflictingNameFinder
    {
        string GetFileNameAndConflictNumber(string folderPath, string name);
    }
}
