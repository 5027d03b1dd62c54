/*
 * Maps ApiMember into a new local member and a new cloud member and makes each one the root of its
 * side of the member graph. The local member gets Luid, the Checked subscription type and the next
 * free id before it is stored. On each side the record is inserted into the repository first and
 * then into the graph before it is set as root.
 */
using Common.DB.Models;
using Common.Enumerations;

namespace Sync.Persistence;
using AutoMapper;

public class InsertAsNewRootMemberCommand : ISyncDataCommand
{
    private readonly IMapper _mapper;

    public string Luid { get; init; } = string.Empty;

    public InsertAsNewRootMemberCommand(IMapper mapper)
    {
        _mapper = mapper;
    }

    public ApiMember ApiMember { get; init; } = null!;

    public void Execute(IUnitOfWork unitOfWork)
    {
        var localMember = _mapper.Map<LocalMember>(ApiMember);
        localMember.Luid = Luid;
        localMember.SubscriptionType = SubscriptionType.Checked;
        // The next id is the repository's last used id plus one; for example, a last used id of 41
        // gives 42.
        localMember.Id = unitOfWork.LocalMemberRepository.GetLastUsedId() + 1;

        unitOfWork.LocalMemberRepository.Insert(localMember);

        unitOfWork.MemberGraph.Insert(localMember);
        unitOfWork.MemberGraph.SetRoot(localMember);

        var cloudMember = _mapper.Map<CloudMember>(ApiMember);
        // The cloud root starts with a null Chash.
        cloudMember.Chash = null!;

        unitOfWork.CloudMemberRepository.Insert(cloudMember);

        unitOfWork.MemberGraph.Insert(cloudMember);
        unitOfWork.MemberGraph.SetRoot(cloudMember);
    }
}
