/*
 * Resolves a local member's name clash with an unchecked sibling by handing it to the injected
 * conflict solver, which renames it.
 */
using Common.DB.Models;

namespace Sync.SyncEngine;

public class L2RConflictHandler : IL2RConflictHandler
{
	private readonly IConflictSolver _conflictSolver;

	public L2RConflictHandler(IConflictSolver conflictSolver)
	{
		_conflictSolver = conflictSolver;
	}

	public void HandleNameConflictWithUncheckedMember(LocalMember localMember)
	{
		_conflictSolver.RenameToConflict(localMember);
	}
}
