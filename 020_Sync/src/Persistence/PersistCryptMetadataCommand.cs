/*
 * Persists the result of an encrypted member's metadata update, on both the local and the cloud
 * side. That result is the member itself plus an optional key file and an optional overflow file.
 * Execute keeps the unit of work in a field that every helper reads. It then deletes the current
 * overflow files, writes the local records, and writes the cloud records last. Each record is
 * written to both the member graph and its repository: an Id of 0 means insert, and any other Id
 * means update. Local key and overflow files are written before their owning member so their Ids
 * can be stored in its KeyId and OverflowId.
 */
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence;

public class PersistCryptMetadataCommand : ISyncDataCommand
{
    /// <summary>
    /// Holds the unit of work for one Execute call; every helper below reads it from here.
    /// </summary>
    private IUnitOfWork _unitOfWork;

    public MetadataForUpdateCryptMember Metadata { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;
        // The current overflow records are removed before the new overflow file is inserted.
        DeleteOverflowIfExists();
        PersistLocalMemberMetadata();
        PersistCloudMemberMetaData();
    }

    private void PersistCloudMemberMetaData()
    {
        CloudMember updatedCloudMember = Metadata.UpdatedCloudMember;
        // The key file may already exist and is inserted or updated. The overflow file always goes
        // through Insert, because any current overflow record was deleted at the start.
        CloudMember mapperUpdatedKeyFile = Metadata.UpdatedKeyFileMetadata?.CloudKeyFile;
        CloudMember newCloudOverflowFile = Metadata.UpdatedOverflowMetadata?.NewCloudOverflowFile;

        InsertOrUpdate(updatedCloudMember);

        if (mapperUpdatedKeyFile is not null)
        {
            InsertOrUpdate(mapperUpdatedKeyFile);
        }

        if (newCloudOverflowFile is not null)
        {
            Insert(newCloudOverflowFile);
        }
    }

    private void PersistLocalMemberMetadata()
    {
        LocalMember updatedLocalMember = Metadata.UpdatedLocalMember;
        LocalMember updatedLocalKeyFile = Metadata.UpdatedKeyFileMetadata?.LocalKeyFile;
        LocalMember newLocalOverflowFile = Metadata.UpdatedOverflowMetadata?.NewLocalOverflowFile;

        // For a file, the key and overflow files share the file's own parent. For a folder, they
        // become its children.
        if (updatedLocalMember.IsFile)
        {
            PersistMetaData(updatedLocalMember, updatedLocalKeyFile, newLocalOverflowFile, updatedLocalMember.ParentId);
        }
        else
        {
            PersistLocalFolder(updatedLocalMember, updatedLocalKeyFile, newLocalOverflowFile);
        }
    }

    private void PersistLocalFolder(LocalMember localMember, LocalMember keyFile, LocalMember overflowFile)
    {
        // A folder whose Id is 0 has not been stored yet.
        bool localMemberShouldInserted = LocalMemberShouldBeInserted(localMember);

        if (localMemberShouldInserted)
        {
            PersistLocalFolderMetadataForInsert(localMember, keyFile, overflowFile);
        }
        else
        {
            PersistMetaData(localMember, keyFile, overflowFile, localMember.Id);
        }
    }

    /// <summary>
    /// The repository insert comes first because localMember.Id is read right after it as the
    /// parent of the key and overflow files. The later Update stores the KeyId and OverflowId set
    /// in between, and only then is the folder added to the graph.
    /// </summary>
    private void PersistLocalFolderMetadataForInsert(LocalMember localMember, LocalMember keyFile, LocalMember overflowFile)
    {
        _unitOfWork.LocalMemberRepository.Insert(localMember);
        ProcessKeyFile(localMember, keyFile, localMember.Id);
        ProcessOverflowFile(localMember, overflowFile, localMember.Id);
        _unitOfWork.LocalMemberRepository.Update(localMember);
        _unitOfWork.MemberGraph.Insert(localMember);
    }

    /// <summary>
    /// An Id of 0, the default for long, marks a record not yet stored.
    /// </summary>
    private static bool LocalMemberShouldBeInserted(LocalMember localMember) => localMember.Id == default;

    private void PersistMetaData(LocalMember localMember, LocalMember keyFile, LocalMember overflowFile, long? parentId)
    {
        // Key and overflow files are handled before the member, so its KeyId and OverflowId are
        // already set when InsertOrUpdate writes it.
        ProcessKeyFile(localMember, keyFile, parentId);
        ProcessOverflowFile(localMember, overflowFile, parentId);
        InsertOrUpdate(localMember);
    }

    private void ProcessKeyFile(LocalMember localMember, LocalMember keyFile, long? parentId)
    {
        if (keyFile is not null)
        {
            keyFile.ParentId = parentId;
            InsertOrUpdate(keyFile);
            // keyFile.Id is read after InsertOrUpdate, so a newly inserted key file's Id is what
            // gets stored.
            localMember.KeyId = keyFile.Id;
            return;
        }

        // Without a key file, KeyId is cleared to null, which drops any previous key reference on
        // the member.
        localMember.KeyId = null;
    }

    private void ProcessOverflowFile(LocalMember localMember, LocalMember overflowFile, long? parentId)
    {
        if (overflowFile is not null)
        {
            overflowFile.ParentId = parentId;
            Insert(overflowFile);
            localMember.OverflowId = overflowFile.Id;
            return;
        }

        // Without a new overflow file, OverflowId is cleared to null.
        localMember.OverflowId = null;
    }

    private void DeleteOverflowIfExists()
    {
        LocalMember currentLocalOverflowFile = Metadata.UpdatedOverflowMetadata?.CurrentLocalOverflowFile;
        if (currentLocalOverflowFile is not null)
        {
            Delete(currentLocalOverflowFile);
        }

        CloudMember currentCloudOverflowFile = Metadata.UpdatedOverflowMetadata?.CurrentCloudOverflowFile;
        if (currentCloudOverflowFile is not null)
        {
            Delete(currentCloudOverflowFile);
        }
    }

    private void InsertOrUpdate(LocalMember localMember)
    {
        if (LocalMemberShouldBeInserted(localMember))
        {
            Insert(localMember);
        }
        else
        {
            Update(localMember);
        }
    }

    private void InsertOrUpdate(CloudMember cloudMember)
    {
        if (cloudMember.Id == default)
        {
            Insert(cloudMember);
        }
        else
        {
            Update(cloudMember);
        }
    }

    private void Delete(LocalMember localMember)
    {
        LoadLocalMemberToBuffer(localMember.Id);
        _unitOfWork.MemberGraph.Delete(localMember);
        _unitOfWork.LocalMemberRepository.DeleteById(localMember.Id);
    }

    private void Delete(CloudMember cloudMember)
    {
        LoadCloudMemberToBuffer(cloudMember.Id);
        _unitOfWork.MemberGraph.Delete(cloudMember);
        _unitOfWork.CloudMemberRepository.DeleteById(cloudMember.Id);
    }

    private void Update(LocalMember localMember)
    {
        LoadLocalMemberToBuffer(localMember.Id);
        _unitOfWork.MemberGraph.Update(localMember);
        _unitOfWork.LocalMemberRepository.Update(localMember);
    }

    private void Update(CloudMember cloudMember)
    {
        LoadCloudMemberToBuffer(cloudMember.Id);
        _unitOfWork.MemberGraph.Update(cloudMember);
        _unitOfWork.CloudMemberRepository.Update(cloudMember);
    }

    /// <summary>
    /// These look the member up in the graph and discard the result. Update and Delete call them
    /// before changing the graph or the repository.
    /// </summary>
    private void LoadCloudMemberToBuffer(long id) => _unitOfWork.MemberGraph.GetCloudMemberById(id);

    private void LoadLocalMemberToBuffer(long id) => _unitOfWork.MemberGraph.GetLocalMemberById(id);

    private void Insert(LocalMember localMember)
    {
        _unitOfWork.LocalMemberRepository.Insert(localMember);
        _unitOfWork.MemberGraph.Insert(localMember);
    }

    private void Insert(CloudMember cloudMember)
    {
        _unitOfWork.CloudMemberRepository.Insert(cloudMember);
        _unitOfWork.MemberGraph.Insert(cloudMember);
    }
}
