/*
 * Declares deriving a plain name string from an ApiMember.
 */
using Common.DB.Models;

namespace Sync.Crypt;

public interface INameDecryptor
{
    string GetPlainName(ApiMember apiMember);
}
