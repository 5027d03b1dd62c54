/*
 * Declares a single Adjust operation taking a LocalMember.
 */
using Common.DB.Models;

namespace Sync.InvalidLocalInfrastructureHandling;

public interface IAdjustLocalMemberTableForMissingFolder
{
    void Adjust(LocalMember localMember);
}
