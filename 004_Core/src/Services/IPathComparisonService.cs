/*
 * Compares two paths: whether one lies under a base path, and whether both are on the same drive.
 */
namespace Core.Services
{
    public interface IPathComparisonService
    {
        bool IsSubPath(string basePath, string pathToCheck);
        bool IsSameHardDrive(string firstPath, string secondPath);
    }
}
