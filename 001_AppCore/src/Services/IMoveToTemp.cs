/*
 * Both calls take two paths and return a path string.
 */
namespace App.Core.Services
{
    public interface IMoveToTemp
    {
        string Move(string sourcePath, string syncFolderPath);
        string ResumeMove(string sourcePath, string targetPath);
    }
}
