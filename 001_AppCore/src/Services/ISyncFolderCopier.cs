/*
 * Copies the sync folder to a different drive and returns the resulting move state;
 * implementations need no IoC registration.
 */
using Common.Enumerations;
using Common.Infrastructure;
using Crypt;

namespace App.Core.Services;

[NoIocRegistrationRequired]
public interface ISyncFolderCopier
{
    SyncFolderMoveState CopySyncFolderToDifferentDrive(string oldPath, string newPath);
}
