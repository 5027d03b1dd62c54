/*
 * Declares overflow-file and key-file path lookups for an ApiMember.
 */
using Common.DB.Models;

namespace Sync.Crypt;

public interface IMetadataApiPathProvider
{
    string GetOverflowFilePath(ApiMember apiMember);
    string GetKeyFilePath(ApiMember apiMember);
}
