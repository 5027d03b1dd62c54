/*
 * Turns API responses for a crypt member's key file and overflow file, together with their
 * encrypted bytes, into local and cloud member records and hands them to the sync data store.
 * There is one entry point each for a crypt folder, a crypt file and a crypt container. The folder
 * and file entry points build both key and overflow metadata. The container entry point builds
 * only key metadata, because the data store call it uses takes no overflow data.
 */
using AutoMapper;
using Common.DB.Models;
using Core.API;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Crypt;

public class CryptMetaDataPersister : ICryptMetaDataPersister
{
    private readonly IMapper _mapper;
    private readonly ISyncDataStore _syncDataStore;

    public CryptMetaDataPersister(IMapper mapper, ISyncDataStore syncDataStore)
    {
        _mapper = mapper;
        _syncDataStore = syncDataStore;
    }

    /// <summary>
    /// The key file response and bytes may be null here, unlike for files and containers. They go
    /// to the mapper and into the new local member as they are.
    /// </summary>
    public void L2RCreateCryptFolder(LocalMember localMember, CloudMember cloudMember,
        FileResponse? keyFileResponse, byte[]? keyFile,
        FileResponse overflowFileResponse, byte[] overflowData)
    {
        var keyFileMetadata = GetKeyMetadata(keyFileResponse, keyFile);
        var overflowFileMetadata = GetOverflowMetadata(overflowFileResponse, overflowData);
        _syncDataStore.L2RCreateCryptFolder(localMember, cloudMember, keyFileMetadata, overflowFileMetadata);
    }

    public void L2RCreateCryptFile(LocalMember localMember, CloudMember cloudMember, FileResponse keyFileResponse,
        byte[] encryptedKeyFile, FileResponse overflowFileResponse, byte[] namesOverflowData)
    {
        var keyFileMetadata = GetKeyMetadata(keyFileResponse, encryptedKeyFile);
        var overflowFileMetadata = GetOverflowMetadata(overflowFileResponse, namesOverflowData);
        _syncDataStore.L2RCreateCryptFile(localMember, cloudMember, keyFileMetadata, overflowFileMetadata);
    }

    public void L2RCreateCryptContainer(LocalMember localMember, CloudMember cloudMember,
        FileResponse keyFileResponse, byte[] encryptedContainerKey)
    {
        var keyFileMetadata = GetKeyMetadata(keyFileResponse, encryptedContainerKey);
        _syncDataStore.L2RCreateCryptContainer(localMember, cloudMember, keyFileMetadata);
    }

    /// <summary>
    /// Both halves come out null when the response is null, so the data store gets an
    /// OverflowFileMetadata object whose two members are empty rather than no object at all.
    /// </summary>
    private OverflowFileMetadata GetOverflowMetadata(FileResponse overflowFileResponse, byte[] overflowData)
    {
        return new OverflowFileMetadata
        {
            NewLocalOverflowFile = GetOverflowLocalMember(overflowFileResponse, overflowData),
            NewCloudOverflowFile = GetOverflowCloudMember(overflowFileResponse)
        };
    }

    /// <summary>
    /// The local key member is built with ParentId 0 and the given encrypted bytes. The cloud key
    /// member is mapped straight from the same response.
    /// </summary>
    private KeyFileMetadata GetKeyMetadata(FileResponse? keyFileResponse, byte[]? keyFile)
    {
        return new KeyFileMetadata
        {
            LocalKeyFile = PrepareLocalMemberFromMetaData(keyFileResponse, 0, keyFile),
            CloudKeyFile = _mapper.Map<CloudMember>(keyFileResponse)
        };
    }

    private LocalMember? GetOverflowLocalMember(FileResponse? overflowFileResponse, byte[] overflowData)
    {
        return overflowFileResponse == null
            ? null
            : PrepareLocalMemberFromMetaData(overflowFileResponse, 0, overflowData);
    }

    private CloudMember? GetOverflowCloudMember(FileResponse? overflowFileResponse)
    {
        return overflowFileResponse == null
            ? null
            : _mapper.Map<CloudMember>(overflowFileResponse);
    }
    
    /// <summary>
    /// Every caller in this class passes 0 for parentId. EncryptedName copies the mapped Name, so
    /// the name taken from the response is kept as the encrypted name. Each record made here is
    /// marked as crypt and given the Checked subscription type.
    /// </summary>
    private LocalMember PrepareLocalMemberFromMetaData<TMetaData>(TMetaData metadata, long parentId,
        byte[] encryptedBytes)
    {
        var localMember = _mapper.Map<LocalMember>(metadata);
        localMember.EncryptedBytes = encryptedBytes;
        localMember.EncryptedName = localMember.Name;
        localMember.SubscriptionType = Common.Enumerations.SubscriptionType.Checked;
        localMember.ParentId = parentId;
        localMember.IsCrypt = true;

        return localMember;
    }
}
