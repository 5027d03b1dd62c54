/*
 * Writes a crypt member and its key and overflow files into the unit of work, inserting each into
 * its repository and into the member graph. Files and folders take different orders because of how
 * the key and overflow files are parented.
 */
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.Crypt;

public class CryptMetaDataTransactionPersister : ICryptMetaDataTransactionPersister
{
    public void PersistLocalMemberMetaData(LocalMember localMember, LocalMember? keyFile, LocalMember? overflowFile,
        IUnitOfWork unitOfWork)
    {
        // A file's key and overflow files get the file's own ParentId, which makes them siblings.
        // They are inserted first so their Ids can be stored in KeyId and OverflowId before the
        // file itself is inserted.
        if (localMember.IsFile)
        {
            PersistMetaData(localMember, keyFile, overflowFile, localMember.ParentId, unitOfWork);
            Insert(localMember, unitOfWork);
        }
        else
        {
            // A folder is inserted first so its Id can serve as the parent of its key and overflow
            // files. It is then updated to save the KeyId and OverflowId set afterwards, and only
            // then added to the graph.
            unitOfWork.LocalMemberRepository.Insert(localMember);
            PersistMetaData(localMember, keyFile, overflowFile, localMember.Id, unitOfWork);
            unitOfWork.LocalMemberRepository.Update(localMember);
            unitOfWork.MemberGraph.Insert(localMember);
        }
    }

    /// <summary>
    /// The member is inserted first. A null key or overflow member is skipped.
    /// </summary>
    public void PersistCloudMemberMetaData(CloudMember cloudMember, CloudMember? keyFile, CloudMember? newCloudOverflowFile,
        IUnitOfWork unitOfWork)
    {
        Insert(cloudMember, unitOfWork);

        if (keyFile != null)
        {
            Insert(keyFile, unitOfWork);
        }
        if (newCloudOverflowFile != null)
        {
            Insert(newCloudOverflowFile, unitOfWork);
        }
    }

    private void PersistMetaData(LocalMember localMember, LocalMember? keyFile, LocalMember? overflowFile,
        long? parentId, IUnitOfWork unitOfWork)
    {
        ProcessKeyFile(localMember, keyFile, parentId, unitOfWork);
        ProcessOverflowFile(localMember, overflowFile, parentId, unitOfWork);
    }

    private void ProcessKeyFile(LocalMember localMember, LocalMember? keyFile, long? parentId, IUnitOfWork unitOfWork)
    {
        // The key file is inserted before its Id is read into KeyId. A missing key file clears any
        // existing KeyId.
        if (keyFile != null)
        {
            keyFile.ParentId = parentId;
            Insert(keyFile, unitOfWork);
            localMember.KeyId = keyFile.Id;
        }
        else
        {
            localMember.KeyId = null;
        }
    }

    private void ProcessOverflowFile(LocalMember localMember, LocalMember? overflowFile, long? parentId, IUnitOfWork unitOfWork)
    {
        if (overflowFile != null)
        {
            overflowFile.ParentId = parentId;
            Insert(overflowFile, unitOfWork);
            localMember.OverflowId = overflowFile.Id;
        }
        else
        {
            localMember.OverflowId = null;
        }
    }

    private static void Insert(LocalMember localMember, IUnitOfWork unitOfWork)
    {
        unitOfWork.LocalMemberRepository.Insert(localMember);
        unitOfWork.MemberGraph.Insert(localMember);
    }

    private static void Insert(CloudMember cloudMember, IUnitOfWork unitOfWork)
    {
        unitOfWork.CloudMemberRepository.Insert(cloudMember);
        unitOfWork.MemberGraph.Insert(cloudMember);
    }
}
