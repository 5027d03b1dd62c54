/*
 * Returns a size for a directory path as a double.
 */
namespace App.Core.Services
{
    public interface IFolderSizeCalculator
    {
        double GetSizeInMB(string directoryPath);
    }
}
