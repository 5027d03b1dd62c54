/*
 * Declares obtaining a ContentKey for one local member's file.
 */
using Common.DB.Models;
using Crypt;

namespace Sync.Crypt;

public interface IFileKeyDecryptor
{
    ContentKey DecryptFileKey(LocalMember localMember);
}
