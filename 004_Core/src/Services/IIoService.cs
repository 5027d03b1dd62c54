/*
 * Moves, copies and deletes folders. Move and copy report success as a bool, and subscribers can
 * observe copies through FileCopiedEvent and FolderCopiedEvent.
 */
namespace Core.Services
{
    public interface IIoService
    {
        bool MoveOrCopyAndDeleteFolder(string oldPath, string newPath);
        bool CopyFolder(string oldPath, string newPath);
        bool CopyFolderWithOverwrite(string oldPath, string newPath);

        void DeleteFolder(string path);

        event FileCopiedEventHandler FileCopiedEvent;
        event FolderCopiedEventHandler FolderCopiedEvent;
    }
}
