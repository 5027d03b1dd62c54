/*
 * Declares names for the overflow file of any BaseMember and for the key file of an ApiMember.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;

namespace Sync.Crypt;

public interface IMetadataApiNameProvider
{
    string GetOverflowFileName(BaseMember member);
    string GetKeyFileName(ApiMember apiMember);
}
