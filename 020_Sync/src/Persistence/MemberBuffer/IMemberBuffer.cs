/*
 * Keeps pending inserts, updates and deletes of local members, cloud members and crypt containers.
 * OutputInto writes them into an IMemberGraph. The Read methods also take a graph and, per their
 * notes, yield null when a record cannot be retrieved. The Is and Has queries let callers check
 * whether an id, pid or luid is buffered or deleted before reading or writing.
 */
using Common.DB.Models;
using Common.Infrastructure;

namespace Sync.Persistence.MemberBuffer
{
    [NoIocRegistrationRequired]
    public interface IMemberBuffer
    {
        /// <summary>
        /// Only deleted and inserted counts are exposed, both as long; there is no count for
        /// updates.
        /// </summary>
        long GetCountDeleted();
        long GetCountInserted();

        /// @return If `localMember` is null, it could not be retrieved.
        LocalMember ReadLocalMember(long id, IMemberGraph memberGraph);

        /// @return If `cloudMember` is null, it could not be retrieved.
        CloudMember ReadCloudMember(long id, IMemberGraph memberGraph);

        /// @return If `container` is null, it could not be retrieved.
        CryptContainer ReadContainer(long id, IMemberGraph memberGraph);

        void Insert(LocalMember localMember);
        void Insert(CloudMember cloudMember);
        void Insert(CryptContainer container);
        void Update(LocalMember localMember);
        void Update(CloudMember cloudMember);
        /// <summary>
        /// Members are deleted through read-only views, while containers are passed as
        /// CryptContainer.
        /// </summary>
        void Delete(IReadonlyLocalMember localMember);
        void Delete(IReadonlyCloudMember cloudMember);
        void Delete(CryptContainer container);
        void OutputInto(IMemberGraph memberGraph);

        /// <summary>
        /// Ids have both a buffered and a deleted query for each kind; pid and luid lookups have
        /// buffered queries only.
        /// </summary>
        bool IsBufferedLocalMember(long id);
        bool IsDeletedLocalMember(long id);
        bool IsBufferedCloudMember(long id);
        bool IsDeletedCloudMember(long id);
        bool IsBufferedContainer(long id);
        bool IsDeletedContainer(long id);
        bool IsBufferedLocalMemberByPid(string pid);
        bool IsBufferedCloudMemberByPid(string pid);
        bool IsBufferedLocalMemberByLuid(string luid);
        bool IsBufferedContainer(string luid);

        /// <summary>
        /// The overloads differ in what they accept: a read-only local member or a mutable
        /// CloudMember.
        /// </summary>
        bool HasBufferedChildren(IReadonlyLocalMember localMember);
        bool HasBufferedChildren(CloudMember cloudMember);
    }
}
