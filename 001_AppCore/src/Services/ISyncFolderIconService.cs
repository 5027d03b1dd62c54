/*
 * Creates the sync icon folder for the given sync folder path.
 */
namespace App.Core.Services;

public interface ISyncFolderIconService
{
    void CreateSyncIconFolder(string syncFolderPath);
}
