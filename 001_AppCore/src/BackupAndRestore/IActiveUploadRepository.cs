/*
 * Declares storage for one backup item: save it, try to load it into Item, or delete it.
 */
namespace App.Core.BackupAndRestore
{
    public interface IActiveUploadRepository
    {
        void Save(BackupItem backupItem);
        bool TryLoad();
        BackupItem Item { get; }
        void Delete();
    }
}
