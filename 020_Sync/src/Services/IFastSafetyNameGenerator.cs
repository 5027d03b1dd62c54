/*
 * Produces safety names for folders and files. Each call takes the name, the parent id, the parent
 * path and a fast changeset cache.
 */
namespace Sync.Services;

public interface IFastSafetyNameGenerator
{
    string GetSafetyFolderName(string folderName, long parentId, string parentPath, SyncEngine.IFastChangesetCache fastChangesetCache);

    string GetSafetyFileName(string fileName, long parentId, string parentPath, SyncEngine.IFastChangesetCache fastChangesetCache);
}
