/*
 * Declares returning a list of read-only local members treated as deleted.
 */
using System.Collections.Generic;
using Common.DB.Models;

namespace Sync.InvalidLocalInfrastructureHandling;

public interface IMissingFolderHandlingStrategy
{
    List<IReadonlyLocalMember> GetDeletedMember();
}
