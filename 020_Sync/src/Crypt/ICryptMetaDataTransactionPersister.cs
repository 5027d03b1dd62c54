/*
 * Declares persisting a local or cloud member together with its key file and overflow file records
 * inside a caller-supplied IUnitOfWork.
 */
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.Crypt;

public interface ICryptMetaDataTransactionPersister
{
    void PersistLocalMemberMetaData(LocalMember localMember, LocalMember keyFile, LocalMember newLocalOverflowFile,
        IUnitOfWork unitOfWork);

    void PersistCloudMemberMetaData(CloudMember cloudMember, CloudMember keyFile, CloudMember newCloudOverflowFile,
        IUnitOfWork unitOfWork);
}
