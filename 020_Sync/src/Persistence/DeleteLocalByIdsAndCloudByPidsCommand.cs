/*
 * Removes the local members listed in LocalIds and the cloud members listed in CloudPids from the
 * member graph, then deletes them from the repositories in bulk. Both lists must be set before
 * Execute runs. Each id and pid is looked up without a containment check.
 */
namespace Sync.Persistence;

public class DeleteLocalByIdsAndCloudByPidsCommand : ISyncDataCommand
{
    public List<long> LocalIds { get; set; }
    public List<string> CloudPids { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        DeleteLocalMemberByIds(unitOfWork);
        DeleteCloudMemberByPids(unitOfWork);
    }

    private void DeleteLocalMemberByIds(IUnitOfWork unitOfWork)
    {
        foreach (var localId in LocalIds)
        {
            var localmember = unitOfWork.MemberGraph.GetLocalMemberById(localId);
            unitOfWork.MemberGraph.Delete(localmember);
        }

        unitOfWork.LocalMemberRepository.DeleteByIds(LocalIds.ToArray());
    }

    private void DeleteCloudMemberByPids(IUnitOfWork unitOfWork)
    {
        // The cloud repository deletes by id here, so the ids are gathered from the cloud members
        // found by pid.
        var memberIds = new List<long>();

        foreach (var CloudPid in CloudPids)
        {
            var cloudMember = unitOfWork.MemberGraph.GetCloudMemberByPid(CloudPid);
            unitOfWork.MemberGraph.Delete(cloudMember);
            memberIds.Add(cloudMember.Id);
        }

        unitOfWork.CloudMemberRepository.DeleteByIds(memberIds);
    }
}
