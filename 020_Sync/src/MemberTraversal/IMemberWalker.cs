/*
 * Declares traversals over BaseMember types that report to an IWalkerListener: walking up from one
 * or several start members, or down from one, each taking a CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using Common.DB.Models.BaseModels;
using Sync.Synchronization;

namespace Sync.MemberTraversal;

public interface IMemberWalker<TMember> where TMember : BaseMember
{
    void WalkUp(TMember startMember, CancellationToken ct, IWalkerListener<TMember> walkerListener);
    void WalkUp(IList<TMember> startMembers, CancellationToken ct, IWalkerListener<TMember> walkerListener);
    void WalkDown(TMember startMember, CancellationToken ct, IWalkerListener<TMember> walkerListener);
}
