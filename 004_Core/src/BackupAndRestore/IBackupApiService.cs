using Core.API;

namespace Core.BackupAndRestore;

/// <summary>
/// The API service the backup runs its calls through.
/// </summary>
public interface IBackupApiService : IBaseApiService
{
}
