using App.Core.BackupAndRestore.Downloading;
using App.Core.BackupAndRestore.VCard.Generator;
using App.Core.BackupAndRestore.VCard.Model;

namespace App.Core.BackupAndRestore;

public interface IContactRestoreItemListProvider
{
    Task<List<RestoreItem>> GetContacts(Backup backup, CancellationToken ct);
}
