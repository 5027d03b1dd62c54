/*
 * Declares the folder-copied handler type, which takes sender and FolderCopiedEventArgs.
 */
namespace Core.Services
{
    public delegate void FolderCopiedEventHandler(object sender, FolderCopiedEventArgs e);
}
