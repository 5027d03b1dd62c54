/*
 * Re-points the stored tree at a new API root. The local and cloud root records both get
 * NewApiRootPid as their Pid. In a multi-folder setup, the cloud root also gets NewParentPid as
 * its ParentPid. Every other cloud record is then deleted from the graph and the cloud repository
 * unless its Pid is in PidsToNotDelete. Local records other than the root are not touched.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Common.DB.Models.BaseModels;

namespace Sync.Persistence;

public class PrepareForPidRebuildCommand : ISyncDataCommand
{
    public string NewApiRootPid { get; init; }
    public string NewParentPid { get; init; }
    public bool IsMultiFolder { get; init; }
    public HashSet<string> PidsToNotDelete { get; init; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        UpdateLocalRoot(unitOfWork);
        CloudMember cloudRoot = unitOfWork.MemberGraph.GetCloudMemberRoot();
        UpdateCloudRoot(unitOfWork, cloudRoot);

        // This runs after the root update and excludes the root by Id, so the root's new Pid does
        // not matter here.
        IEnumerable<CloudMember> cloudMembersFromPreviousTask = GetAllCloudMemberExceptRoots(unitOfWork, cloudRoot);

        foreach (CloudMember cloudMember in cloudMembersFromPreviousTask)
        {
            unitOfWork.MemberGraph.Delete(cloudMember);
            unitOfWork.CloudMemberRepository.DeleteById(cloudMember.Id);
        }
    }

    private void UpdateLocalRoot(IUnitOfWork unitOfWork)
    {
        LocalMember localRootMember = unitOfWork.MemberGraph.GetLocalMemberRoot();
        localRootMember.Pid = NewApiRootPid;
        unitOfWork.MemberGraph.Update(localRootMember);
        unitOfWork.LocalMemberRepository.Update(localRootMember);
    }

    private void UpdateCloudRoot(IUnitOfWork unitOfWork, CloudMember cloudRoot)
    {
        cloudRoot.Pid = NewApiRootPid;

        if (IsMultiFolder)
        {
            cloudRoot.ParentPid = NewParentPid;
        }

        unitOfWork.MemberGraph.Update(cloudRoot);
        unitOfWork.CloudMemberRepository.Update(cloudRoot);
    }

    private IEnumerable<CloudMember> GetAllCloudMemberExceptRoots(IUnitOfWork unitOfWork, BaseModel cloudRoot) => unitOfWork.MemberGraph.GetCloudMembers()
        .Where(cm => cm.Id != cloudRoot.Id)
        .Where(cm => PidsToNotDelete.Contains(cm.Pid) is false);
}
