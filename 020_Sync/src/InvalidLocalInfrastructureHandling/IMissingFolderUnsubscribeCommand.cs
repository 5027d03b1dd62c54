/*
 * Declares executing a command over a passed-in list of read-only local members.
 */
using System.Collections.Generic;
using Common.DB.Models;

namespace Sync.InvalidLocalInfrastructureHandling;

public interface IMissingFolderUnsubscribeCommand
{
    void Execute(List<IReadonlyLocalMember> deletedMembers);
}
