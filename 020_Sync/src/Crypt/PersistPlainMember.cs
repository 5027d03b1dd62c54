/*
 * Persists a non-encrypted on-demand member. It inserts a local record and a cloud record for the
 * member, each only when the member graph has no record with its pid yet. Whichever record has no
 * parent is set as the graph's root on its side. The local member Id is stored in the subscription
 * info and returned.
 */
using AutoMapper;
using Core.Models;
using Sync.Persistence;

namespace Sync.Crypt;

public class PersistPlainMember : IPersistMemberStrategy
{
    private readonly IMapper _mapper;

    public PersistPlainMember(IMapper mapper)
    {
        _mapper = mapper;
    }

    public long Persist(SubscriptionInfo subscriptionInfo, IUnitOfWork unitOfWork)
    {
        subscriptionInfo.LocalMemberId = HandleLocalMember(subscriptionInfo, unitOfWork);

        HandleCloudMember(subscriptionInfo, unitOfWork);

        return subscriptionInfo.LocalMemberId;
    }

    private long HandleLocalMember(SubscriptionInfo subscriptionInfo, IUnitOfWork unitOfWork)
    {
        // An existing local member's Id is returned, and nothing is inserted.
        if (unitOfWork.MemberGraph.ContainsLocalMemberByPid(subscriptionInfo.OnDemandApiMember.Pid))
        {
            return unitOfWork.MemberGraph.GetLocalMemberByPid(subscriptionInfo.OnDemandApiMember.Pid).Id;
        }

        return PersistLocalMember(subscriptionInfo, unitOfWork);
    }

    private long PersistLocalMember(SubscriptionInfo subscriptionInfo, IUnitOfWork unitOfWork)
    {
        var localMember = _mapper.Map<Common.DB.Models.LocalMember>(subscriptionInfo.OnDemandApiMember);

        // With no parent subscription, ParentId stays null, and the member becomes the local root
        // below.
        localMember.ParentId = subscriptionInfo.ParentSubscriptionInfo?.LocalMemberId;

        // The Id returned at the end is read after this insert.
        unitOfWork.LocalMemberRepository.Insert(localMember);
        unitOfWork.MemberGraph.Insert(localMember);

        if (localMember.ParentId == null)
        {
            unitOfWork.MemberGraph.SetRoot(localMember);
        }

        return localMember.Id;
    }

    private void HandleCloudMember(SubscriptionInfo subscriptionInfo, IUnitOfWork unitOfWork)
    {
        if (unitOfWork.MemberGraph.ContainsCloudMemberByPid(subscriptionInfo.OnDemandApiMember.Pid))
        {
            return;
        }

        // The cloud record is stored with Chash null, whatever value the mapping produced.
        // ParentPid comes from the parent subscription.
        var cloudMember = _mapper.Map<Common.DB.Models.CloudMember>(subscriptionInfo.OnDemandApiMember);
        cloudMember.ParentPid = subscriptionInfo.ParentSubscriptionInfo?.Pid;
        cloudMember.Chash = null;

        unitOfWork.CloudMemberRepository.Insert(cloudMember);
        unitOfWork.MemberGraph.Insert(cloudMember);

        // A cloud member without a parent pid becomes the cloud root.
        if (cloudMember.ParentPid == null)
        {
            unitOfWork.MemberGraph.SetRoot(cloudMember);
        }
    }
}
