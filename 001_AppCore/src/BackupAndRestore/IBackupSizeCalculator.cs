/*
 * Computes the total size of a given backup as a long.
 */
namespace App.Core.BackupAndRestore;

public interface IBackupSizeCalculator
{
    long CalculateBackupSize(Backup backup);
}
