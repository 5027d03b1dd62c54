/*
 * Renames a local member to a conflict name in three ordered steps: first on disk, then in its
 * local member record through a sync strategy, then by marking a local-to-remote rename as
 * pending. Logging, path lookup, the conflict name and the disk rename come from
 * BaseConflictSolver.
 */
using Common.DB.Models;
using Common.Logging;
using Sync.Persistence;
using Sync.Services;
using Sync.SyncTemplates;
using Common.Adapter;
using Core.Crypt;

namespace Sync.SyncEngine;

public class MasterConflictSolver : BaseConflictSolver, IMasterConflictSolver
{
	private readonly ISyncStrategyFactory _syncStrategyFactory;

	public MasterConflictSolver(IFile file, IDirectory directory, IDateTimeFactory dateTimeFactory, ILogger logger, ILocalPathService localPathService, ISyncStrategyFactory syncStrategyFactory, ISyncDataStore syncDataStore, IPath path) : base(file, directory, dateTimeFactory, logger, localPathService, syncDataStore, path)
	{
		_syncStrategyFactory = syncStrategyFactory;
	}

	public void RenameToConflict(LocalMember localMember)
	{
		Logger.Info($"Rename {localMember.Name} to conflict, Id: {localMember.Id}, Pid: {localMember.Pid}");

		string conflictName = GetConflictingName(localMember.Name);

		// The path is looked up before any rename, while the record still carries the old name.
		string localPath = LocalPathService.GetLocalPath(localMember);
		string physicalPath;
		// The physical path produced by the disk rename is passed on, so the record update works
		// against what now exists on disk.
		RenameOnFileSystem(localPath, localMember.IsFolder, conflictName, out physicalPath);

		RenameLocalMember(localMember, conflictName, physicalPath);

		// The pending rename is set last, once both the disk and the record carry the conflict
		// name.
		SetL2RRenamePending(localMember);
	}

	private void RenameLocalMember(LocalMember localMember, string conflictName, string path)
	{
		// The factory picks the strategy per member and new path.
		IMasterUpdateLocalMemberStrategy syncStrategy = _syncStrategyFactory.GetMasterUpdateLocalMemberStrategy(localMember, path);

		syncStrategy.Rename(localMember, conflictName);
	}
}
