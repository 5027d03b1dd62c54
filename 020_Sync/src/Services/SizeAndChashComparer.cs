/*
 * Compares size and Chash across the local, cloud and API records of a file to tell which side
 * changed. A size or Chash mismatch alone counts as a change. For an encrypted local file, the
 * stored size is first converted through the content encryptor to its encrypted byte size. Only
 * then is it compared with the cloud or API size.
 */
using Common.DB.Models;
using Crypt;
using Microsoft.Extensions.Logging;

namespace Sync.Services;

public class SizeAndChashComparer : ISizeAndChashComparer
{
    private readonly IContentEncryptor _contentEncryptor;

    public SizeAndChashComparer(IContentEncryptor contentEncryptor)
    {
        _contentEncryptor = contentEncryptor;
    }

    public bool FileChangedLocally(LocalMember localMember, CloudMember cloudMember)
    {
        var actualSize = GetCorrectSize(localMember);

        return actualSize != cloudMember.Size ||
               localMember.Chash != cloudMember.Chash;
    }

    public bool FileChangedRemotely(ApiMember apiMember, CloudMember cloudMember)
    {
        return cloudMember.Size != apiMember.Size ||
               cloudMember.Chash != apiMember.Chash;
    }

    public bool LocalSameAsApi(ApiMember apiMember, LocalMember localMember)
    {
        var cryptSize = GetCorrectSize(localMember);

        return apiMember.Chash == localMember.Chash &&
               apiMember.Size == cryptSize;
    }

    private long GetCorrectSize(LocalMember localMember)
    {
        if (localMember.IsCrypt)
            return _contentEncryptor.ToCryptByteSize((ulong)localMember.Size);

        return localMember.Size;
    }
}
