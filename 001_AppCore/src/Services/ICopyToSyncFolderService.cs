/*
 * Maps a paths string to a destination string.
 */
namespace App.Core.Services
{
    public interface ICopyToSyncFolderService
    {
        string GetCopyDestination(string paths);
    }
}
