/*
 * Renames an encrypted container for a conflict. The container gets its new random encrypted name
 * and plain name and is passed to Renamed before being saved. Its key member then receives new
 * encrypted bytes. Graph and repository are updated together for each member.
 */
using Sync.SyncEngine;

namespace Sync.Persistence;

public class RenameCryptContainerToConflictCommand : ISyncDataCommand
{
    public long ContainerId { get; set; }
    public string NewRandomContainerName { get; set; } = null!;
    public string NewPlainName { get; set; } = null!;
    public byte[] NewKeyFileBytes { get; set; } = null!;
    /// <summary>
    /// Must be assigned before Execute.
    /// </summary>
    public IMemberHashesInvalidator MemberHashesInvalidator { get; set; } = null!;

    public void Execute(IUnitOfWork unitOfWork)
    {
        var container = unitOfWork.MemberGraph.GetLocalMemberById(ContainerId);

        UpdateContainer(unitOfWork, container);
        UpdateContainerKey(unitOfWork, container);
    }

    private void UpdateContainerKey(IUnitOfWork unitOfWork, Common.DB.Models.LocalMember container)
    {
        // KeyId must be set; calling .Value on a null long? throws InvalidOperationException.
        var key = unitOfWork.MemberGraph.GetLocalMemberById(container.KeyId!.Value);
        key.EncryptedBytes = NewKeyFileBytes;
        unitOfWork.MemberGraph.Update(key);
        unitOfWork.LocalMemberRepository.Update(key);
    }

    private void UpdateContainer(IUnitOfWork unitOfWork, Common.DB.Models.LocalMember container)
    {
        container.EncryptedName = NewRandomContainerName;
        container.Name = NewPlainName;
        // Renamed is called after both names are set, so it sees the new values, and before
        // saving, so its changes are stored.
        MemberHashesInvalidator.Renamed(container);
        unitOfWork.MemberGraph.Update(container);
        unitOfWork.LocalMemberRepository.Update(container);
    }
}
