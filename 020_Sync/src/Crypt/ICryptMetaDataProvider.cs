/*
 * Declares asynchronous fetches of key-file and overflow-file metadata responses for an ApiMember.
 */
using System.Threading.Tasks;
using Common.DB.Models;
using Core.API;

namespace Sync.Crypt;

public interface ICryptMetaDataProvider
{
    Task<GetMetadataResponse> GetKeyFileMetaData(ApiMember apiMember);
    Task<GetMetadataResponse> GetOverflowFileMetaData(ApiMember apiMember);
}
