/*
 * Recomputes cloud member hashes in two passes over the sync data store. The first pass maps each
 * given member to a CloudMember, refreshes its Nhash when it has a parent and its Mhash when it is
 * a file or has none, and gives a folder whose children are all files a Chash summed from their
 * Chash and Mhash. The second pass reloads the modified members and rebuilds each Chash from all
 * its children, deferring any member whose queued children still lack a Chash.
 * RecalculateCloudMemberHashes runs the passes in that order, so the second reads what the first
 * stored.
 */
using AutoMapper;
using Common.DB.Models;
using Common.Logging;
using System.Collections.Generic;
using System.Linq;
using Core.Services;
using Sync.Persistence;

namespace Sync.SyncEngine;

public class CloudMemberHashesCalculator : ICloudMemberHashesCalculator
{
    private readonly IHashSyncService _hashSyncService;
    private readonly ILogger _logger;
    private readonly IMapper _mapper;
    private readonly ISyncDataStore _syncDataStore;

    public CloudMemberHashesCalculator(ILogger logger, IHashSyncService hashSyncService, ISyncDataStore syncDataStore, IMapper mapper)
    {
        _logger = logger;
        _hashSyncService = hashSyncService;
        _syncDataStore = syncDataStore;
        _mapper = mapper;
    }

    public void RecalculateCloudMemberHashes(IReadOnlyCollection<IReadonlyCloudMember> modifiedMembers)
    {
        _logger.Info("CloudHashService: Recalculate cloud members hashes.");
        RecalculateForFoldersWithOnlyFiles(modifiedMembers);
        RecalculateForMixedFolders();
    }

    private void RecalculateForMixedFolders()
    {
        // Members come from the store's modified set, not from the list passed in, and each is
        // mapped to a CloudMember that is saved back once its Chash is rebuilt.
        Queue<CloudMember> folders = new(_syncDataStore.GetModifiedCloudMembers().Select(m => _mapper.Map<CloudMember>(m)));
        while (folders.Count > 0)
        {
            CloudMember folder = folders.Dequeue();

            IReadOnlyCollection<IReadonlyCloudMember> children = _syncDataStore.GetCloudMembersByParentPid(folder.Pid);

            // A folder is put back at the end of the queue until every child still in the queue has
            // a Chash, so children are folded into a parent only after their own Chash is done. A
            // child that is not in the queue is not waited on.
            if (HasAChildWithoutChash(children.Where(c => folders.Any(f => Equals(f.Pid, c.Pid))).ToList()))
            {
                folders.Enqueue(folder);
                continue;
            }

            // The sum starts from the empty hash and each child adds its Chash and then its Mhash,
            // so a folder with three children takes six additions.
            folder.Chash = _hashSyncService.GetEmptyHashString();
            foreach (IReadonlyCloudMember child in children)
            {
                folder.Chash =
                    _hashSyncService.AddHashesWithoutOverflow(folder.Chash, child.Chash);
                folder.Chash =
                    _hashSyncService.AddHashesWithoutOverflow(folder.Chash, child.Mhash);
            }
            _syncDataStore.Update(folder);
        }
    }

    private void RecalculateForFoldersWithOnlyFiles(IReadOnlyCollection<IReadonlyCloudMember> modifiedMembers)
    {
        List<CloudMember> updatedMembers = new(modifiedMembers.Count);

        foreach (CloudMember member in modifiedMembers.Select(m => _mapper.Map<CloudMember>(m)))
        {
            if (member.HasParent)
                member.Nhash = _hashSyncService.GetNhashString(member);

            if (member.IsFile)
                member.Mhash = _hashSyncService.GetMhash(member);

            else
            {
                if (HasNoMhash(member))
                    member.Mhash = _hashSyncService.GetMhash(member);

                IReadOnlyCollection<IReadonlyCloudMember> children = _syncDataStore.GetCloudMembersByParentPid(member.Pid);

                // All returns true on an empty sequence, so a folder with no children also gets
                // the empty hash as its Chash.
                if (HasOnlyFileChildren(children))
                {
                    member.Chash = _hashSyncService.GetEmptyHashString();
                    foreach (IReadonlyCloudMember child in children)
                    {
                        member.Chash =
                            _hashSyncService.AddHashesWithoutOverflow(member.Chash, child.Chash);
                        member.Chash =
                            _hashSyncService.AddHashesWithoutOverflow(member.Chash, child.Mhash);
                    }
                    _syncDataStore.Update(member);
                }
            }

            updatedMembers.Add(member);
        }

        // Every mapped member is written in one batch, including files and folders whose Chash was
        // not touched.
        _syncDataStore.UpdateAll(updatedMembers);
    }

    private static bool HasAChildWithoutChash(IReadOnlyCollection<IReadonlyCloudMember> children)
    {
        // Null, empty and whitespace-only Chash values all count as missing.
        return children.Any(c => string.IsNullOrWhiteSpace(c.Chash));
    }

    private static bool HasOnlyFileChildren(IEnumerable<IReadonlyCloudMember> children)
    {
        return children.All(c => c.IsFile);
    }

    private static bool HasNoMhash(CloudMember member)
    {
        // Only null counts as missing here; an empty Mhash string is kept.
        return member is { Mhash: null };
    }
}
