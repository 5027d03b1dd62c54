/*
 * Hands whole-directory copies to the Visual Basic runtime's FileSystem.CopyDirectory, behind
 * IFileSystem.
 */
namespace App.Core.Adapter;

public class FileSystemAdapter : IFileSystem
{
    public void CopyDirectory(string sourceDirectoryName, string destinationDirectoryName)
    {
        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(sourceDirectoryName, destinationDirectoryName);
    }
}
