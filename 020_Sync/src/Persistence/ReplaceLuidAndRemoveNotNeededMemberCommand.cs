/*
 * Merges two local members: the member to replace takes over the Luid of the other member, and
 * that other member is deleted from the graph and its repository. The members are passed in as
 * read-only views and reloaded as writable objects by Id inside Execute.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class ReplaceLuidAndRemoveNotNeededMemberCommand : ISyncDataCommand
{
    /// <summary>
    /// The read-only views supply only Ids; all changes go to the buffered objects loaded in
    /// Execute.
    /// </summary>
    private readonly IReadonlyLocalMember _readOnlyLocalMemberToReplace;
    private readonly IReadonlyLocalMember _readOnlyLocalMemberToTakeLuidFrom;
    private LocalMember _localMemberToReplace = null!;
    private LocalMember _localMemberToTakeLuidFrom = null!;

    public ReplaceLuidAndRemoveNotNeededMemberCommand(
        IReadonlyLocalMember localMemberToReplace, IReadonlyLocalMember localMemberToTakeLuidFrom)
    {
        _readOnlyLocalMemberToReplace = localMemberToReplace;
        _readOnlyLocalMemberToTakeLuidFrom = localMemberToTakeLuidFrom;
    }

    public void Execute(IUnitOfWork unitOfWork)
    {
        // Loading must come first, because the writable fields stay null until then.
        LoadMemberIntoBuffer(unitOfWork);
        MapLuid();
        // The source member is deleted before the changed member is updated, so the update is
        // written after the other row holding the same Luid is gone.
        DeleteUnsyncedMember(unitOfWork);
        UpdateChangedMember(unitOfWork);
    }

    private void MapLuid()
    {
        _localMemberToReplace.Luid = _localMemberToTakeLuidFrom.Luid;
    }

    private void UpdateChangedMember(IUnitOfWork unitOfWork)
    {
        unitOfWork.MemberGraph.Update(_localMemberToReplace);
        unitOfWork.LocalMemberRepository.Update(_localMemberToReplace);
    }

    private void DeleteUnsyncedMember(IUnitOfWork unitOfWork)
    {
        unitOfWork.MemberGraph.Delete(_localMemberToTakeLuidFrom);
        unitOfWork.LocalMemberRepository.DeleteById(_localMemberToTakeLuidFrom.Id);
    }

    private void LoadMemberIntoBuffer(IUnitOfWork unitOfWork)
    {
        _localMemberToReplace = unitOfWork.MemberGraph.GetLocalMemberById(_readOnlyLocalMemberToReplace.Id);
        _localMemberToTakeLuidFrom = unitOfWork.MemberGraph.GetLocalMemberById(_readOnlyLocalMemberToTakeLuidFrom.Id);
    }
}
