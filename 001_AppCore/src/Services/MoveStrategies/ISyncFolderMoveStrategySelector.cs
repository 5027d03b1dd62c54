/*
 * Picks the best move strategy for a pair of paths, or returns a copy strategy.
 */
namespace App.Core.Services.MoveStrategies;

public interface ISyncFolderMoveStrategySelector
{
    ISyncFolderMoveStrategy CreateBestStrategy(string oldPath, string newPath);
    ISyncFolderMoveStrategy CreateCopyStrategy();
}
