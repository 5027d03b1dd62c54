/*
 * Looks up the ShareMember for a path.
 */
using Core.Models;

namespace Sync.Services;

public interface IShareMemberProvider
{
    ShareMember GetShareMember(string path);
}
