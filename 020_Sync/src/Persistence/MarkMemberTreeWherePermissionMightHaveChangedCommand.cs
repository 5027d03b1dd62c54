/*
 * Flags every local member on the path from each given member up to the root, setting
 * PermissionCheckRequired on each one. SetLocalMemberIds must be called before Execute, because
 * with no ids Execute does nothing. Flags are written only to MemberGraph, not to
 * LocalMemberRepository. For example, ids 5 and 7 that both sit under folder 2 under root 1 flag
 * 5, 2, 1, then 7, 2, 1, so shared ancestors are updated once per id.
 */
using System.Collections.Generic;
using Common.DB.Models;

namespace Sync.Persistence;

public class MarkMemberTreeWherePermissionMightHaveChangedCommand : ISyncDataCommand
{
	private readonly List<long> _localMemberIds = [];

	public void Execute(IUnitOfWork unitOfWork)
	{
		foreach (long localMemberId in _localMemberIds)
		{
			// GetNodesToRoot is lazy, so each parent lookup happens between the updates of the
			// loop below.
			IEnumerable<LocalMember> nodesToRoot = GetNodesToRoot(unitOfWork.MemberGraph, localMemberId);

			foreach (LocalMember localMember in nodesToRoot)
			{
				localMember.PermissionCheckRequired = true;
				unitOfWork.MemberGraph.Update(localMember);
			}
		}
	}

	public void SetLocalMemberIds(IReadOnlyCollection<long> localMemberIds)
	{
		// The list is replaced, not appended to. Duplicate ids are kept and processed again.
		_localMemberIds.Clear();
		_localMemberIds.AddRange(localMemberIds);
	}

	private static IEnumerable<LocalMember> GetNodesToRoot(IMemberGraph memberGraph, long localMemberId)
	{
		LocalMember node = memberGraph.GetLocalMemberById(localMemberId);
		yield return node;

		// The walk stops at the first node without a parent. That node is still yielded, so the
		// root is flagged too.
		while (node.HasParent)
		{
			node = memberGraph.GetParentOf(node);
			yield return node;
		}
	}
}
