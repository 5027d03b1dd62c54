/*
 * Declares two yes/no checks on a read-only local member about whether its folder or path is
 * missing.
 */
using Common.DB.Models;

namespace Sync.InvalidLocalInfrastructureHandling;

public interface IMissingFolderValidation
{
    bool IsFolderUnexpectedlyMissing(IReadonlyLocalMember localMember);
    bool IsPathLocallyMissing(IReadonlyLocalMember localMember);
}
