/*
 * Lists a backup's contacts as restore items, cancellable by token.
 */
namespace App.Core.BackupAndRestore;

public interface IContactRestoreItemListProvider
{
    Task<List<RestoreItem>> GetContacts(Backup backup, CancellationToken ct);
}
