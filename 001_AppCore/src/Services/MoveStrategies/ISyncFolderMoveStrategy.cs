using Common;
using Common.API;
using Common.DB.Models;
using Common.Enumerations;
using Common.Infrastructure;
using Common.Logging.InternalTracing;
using Common.ScriptExecution;

namespace App.Core.Services.MoveStrategies;

[NoIocRegistrationRequired]
public interface ISyncFolderMoveStrategy
{
    SyncFolderMoveState Execute(string oldPath, string newPath);
}
