/*
 * Loads local members, cloud members and containers from their repositories and fills the member
 * graph for one sync run. In multifolder mode the local root is the member with the run's Luid.
 * Otherwise it is the first parentless member that is not a multifolder. The cloud root is the
 * cloud member that shares the local root's Pid. Each tree is walked depth-first from its root
 * through members grouped by parent, so only members under the root reach the graph, each inserted
 * after its parent. The roots are then set, a multifolder root is given a checked subscription,
 * and containers are added last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Common.IoC;
using Common.Logging;
using Core.Sync;
using Sync.MultifolderInterfaces;
using Sync.Services;

namespace Sync.Persistence;

public class SyncDataStoreInitializer : ISyncDataStoreInitializer
{
    private readonly IMemberGraph _memberGraph;
    private readonly ILocalMemberRepository _localMemberRepository;
    private readonly ICloudMemberRepository _cloudMemberRepository;
    private readonly IContainerRepository _containerRepository;
    private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;
    private readonly ISubscriptionService _subscriptionService;
    private readonly ILogger _logger;

    public SyncDataStoreInitializer(IMemberGraph memberGraph,
        ILocalMemberRepository localMemberRepository,
        ICloudMemberRepository cloudMemberRepository,
        IContainerRepository containerRepository,
        IMultifolderFeatureSyncContext multifolderFeatureSyncContext,
        ISubscriptionService subscriptionService,
        ILogger logger)
    {
        _memberGraph = memberGraph;
        _localMemberRepository = localMemberRepository;
        _cloudMemberRepository = cloudMemberRepository;
        _containerRepository = containerRepository;
        _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
        _subscriptionService = subscriptionService;
        _logger = logger;
    }
    
    public void InitializeMemberGraph(SyncRunRootData rootData)
    {
        var localMembers = _localMemberRepository.GetAllOrderedByParentId();
        
        LocalMember localRoot;

        if (rootData.IsMultifolder)
        {
            localRoot = LocalMultifolderRoot(rootData.Luid, localMembers);
        }
        else
        {
            localRoot = LocalRoot(localMembers);
        }
        
        // Logs the chosen local root together with the total number of local members loaded.
        _logger.Info("-----------" + localRoot + " " + localMembers.Count);
        FillLocalMemberGraph(localRoot, localMembers);

        var cloudMembers = _cloudMemberRepository.GetAllOrderedByParentPid();
        // First throws when no cloud member carries the local root's Pid, so initialization stops
        // there.
        var cloudRoot = cloudMembers.First(member => member.Pid == localRoot.Pid);

        if (rootData.IsMultifolder)
        {
            FillMultifolderMemberGraph(cloudRoot, cloudMembers);
        }
        else
        {
            // In a normal run, cloud folders that belong to a multifolder are inserted but not
            // descended into, so their contents stay out of this graph. The set holds the Pids of
            // the local members that have those Luids.
            var multiFolderLuids = _multifolderFeatureSyncContext.GetMultifolderLuids();

            var multiFolderPids = localMembers.Where(lm => multiFolderLuids.Contains(lm.Luid))
                .Select(lm => lm.Pid)
                .ToHashSet();

            FillCloudMemberGraph(cloudRoot, cloudMembers, multiFolderPids);
        }
        
        _memberGraph.SetRoot(localRoot);
        _memberGraph.SetRoot(cloudRoot);
        
        if (rootData.IsMultifolder)
        {
            MakeSureMultifolderIsChecked(localRoot);
        }
        
        InitializeContainer();
    }
    
    /// <summary>
    /// With no subscription, a checked one is created. If both types are already Checked, nothing
    /// is written. Otherwise both are set to Checked and saved.
    /// </summary>
    private void MakeSureMultifolderIsChecked(LocalMember localRoot)
    {
        var subscription = _subscriptionService.GetByLocalMemberId(localRoot.Id);

        if (subscription == null)
        {
            _subscriptionService.CreateNewCheckedSubscriptionForCurrentMember(localRoot);
            return;
        }

        if (subscription.SubType is Common.Enumerations.SubscriptionType.Checked &&
            subscription.NewSubType is Common.Enumerations.SubscriptionType.Checked
           )
        {
            return;
        }

        subscription.SubType = Common.Enumerations.SubscriptionType.Checked;
        subscription.NewSubType = Common.Enumerations.SubscriptionType.Checked;
        _subscriptionService.Update(subscription);
    }

    /// <summary>
    /// First throws when there is no parentless member, or when every one of them is a multifolder.
    /// </summary>
    private LocalMember LocalRoot(IEnumerable<LocalMember> localMembers)
    {
        return localMembers.Where(IsARoot)
            .First(m => !_multifolderFeatureSyncContext.ContainsLuid(m.Luid));
    }
    
    private static LocalMember LocalMultifolderRoot(string luid, IEnumerable<LocalMember> members)
    {
        if (TestForGivenLuid(luid, members, out var localRoot))
        {
            return localRoot;
        }

        throw new ArgumentException($"Multifolder root not found for {luid}");
    }

    private static bool IsARoot(LocalMember localMember)
    {
        return localMember.ParentId == null;
    }

    private static bool TestForGivenLuid(string luid, IEnumerable<LocalMember> localMembers, out LocalMember localRoot)
    {
        localRoot = localMembers.FirstOrDefault(member => member.Luid == luid);
        return localRoot != null;
    }
    
    /// <summary>
    /// Uses a stack, so the order is depth-first. A member is only reached through its parent's
    /// Pid, starting at the root.
    /// </summary>
    private void FillCloudMemberGraph(CloudMember cloudRoot, List<CloudMember> sortedCloudMembers, HashSet<string> multiFolderPids)
    {
        var toBeProcessed = new Stack<CloudMember>();
        toBeProcessed.Push(cloudRoot);

        // ToDictionary cannot take a null key, so top-level members with a null ParentPid are
        // grouped under the empty string.
        var cloudMemberByParentPid = sortedCloudMembers.GroupBy(lm => lm.ParentPid).ToDictionary(lm => lm.Key ?? string.Empty, lm => lm);

        _memberGraph.Insert(cloudRoot);

        while (toBeProcessed.Count > 0)
        {
            var cloudMember = toBeProcessed.Pop();
            
            if (!cloudMemberByParentPid.TryGetValue(cloudMember.Pid, out var members))
            {
                continue;
            }

            // Every child is inserted, but only folders whose Pid is not a multifolder Pid are
            // pushed. Files and multifolders therefore end the descent.
            for (int index = 0; index < members.Count(); index++)
            {
                var member = members.ElementAt(index);
                
                _memberGraph.Insert(member);

                if (member.IsFolder && !multiFolderPids.Contains(member.Pid))
                {
                    toBeProcessed.Push(member);
                }
            }
        }
    }
    
    private void FillLocalMemberGraph(LocalMember localRoot, List<LocalMember> localMembers)
    {
        var toBeProcessed = new Stack<LocalMember>();
        toBeProcessed.Push(localRoot);

        // A null ParentId becomes -1 for the same reason. Lookups use the popped member's Id, so
        // parentless members other than the root are never reached.
        var localMemberByParentId = localMembers.GroupBy(lm => lm.ParentId).ToDictionary(lm => lm.Key.GetValueOrDefault(-1), lm => lm);

        _memberGraph.Insert(localRoot);

        while (toBeProcessed.Count > 0)
        {
            var localMember = toBeProcessed.Pop();

            if (!localMemberByParentId.TryGetValue(localMember.Id, out var members))
            {
                continue;
            }

            for (int index = 0; index < members.Count(); index++)
            {
                var member = members.ElementAt(index);

                _memberGraph.Insert(member);

                if (member.IsFolder)
                {
                    toBeProcessed.Push(member);
                }
            }
        }
    }
    
    /// <summary>
    /// Same walk as FillCloudMemberGraph but without the multifolder cut-off, because here the root
    /// is itself the multifolder.
    /// </summary>
    private void FillMultifolderMemberGraph(CloudMember multifolderRoot, List<CloudMember> cloudMembers)
    {
        var toBeProcessed = new Stack<CloudMember>();
        toBeProcessed.Push(multifolderRoot);

        var cloudMemberByParentPid = cloudMembers.GroupBy(lm => lm.ParentPid).ToDictionary(lm => lm.Key ?? string.Empty, lm => lm);

        _memberGraph.Insert(multifolderRoot);

        while (toBeProcessed.Count > 0)
        {
            var cloudMember = toBeProcessed.Pop();
            
            if (!cloudMemberByParentPid.TryGetValue(cloudMember.Pid, out var members))
            {
                continue;
            }

            for (int index = 0; index < members.Count(); index++)
            {
                var member = members.ElementAt(index);
                
                _memberGraph.Insert(member);

                if (member.IsFolder)
                {
                    toBeProcessed.Push(member);
                }
            }
        }
    }

    private void InitializeContainer()
    {
        // Every stored container is inserted, with no filtering by root.
        var containers = _containerRepository.GetAll();
        InsertIntoMemberGraph(containers);
    }

    private void InsertIntoMemberGraph(IEnumerable<CryptContainer> containers)
    {
        foreach (var container in containers)
        {
            _memberGraph.Insert(container);
        }
    }
}
