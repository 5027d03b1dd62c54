/*
 * One way of moving the sync folder from an old path to a new path, returning the move state.
 */
using Common;
using Common.DB.Models;
using Common.Enumerations;
using Common.Infrastructure;

namespace App.Core.Services.MoveStrategies;

[NoIocRegistrationRequired]
public interface ISyncFolderMoveStrategy
{
    SyncFolderMoveState Execute(string oldPath, string newPath);
}
