/*
 * Declares L2R creation of a crypt folder, file or container from local and cloud members plus a
 * key-file FileResponse and its bytes; folder and file creation also take an overflow response and
 * bytes.
 */
using Common.DB.Models;
using Core.API;

namespace Sync.Crypt;

public interface ICryptMetaDataPersister
{
    void L2RCreateCryptFolder(LocalMember localMember, CloudMember cloudMember, FileResponse keyFileResponse,
        byte[] keyFile, FileResponse overflowFileResponse, byte[] overflowData);

    void L2RCreateCryptFile(LocalMember localMember, CloudMember cloudMember, FileResponse keyFileResponse,
        byte[] encryptedKeyFile, FileResponse overflowFileResponse, byte[] namesOverflowData);

    void L2RCreateCryptContainer(LocalMember localMember, CloudMember cloudMember, FileResponse keyFileResponse,
        byte[] encryptedContainerKey);
}
