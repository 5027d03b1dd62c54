/*
 * Detects paths that appear in a changeset analysis as both removed and created, matching paths
 * case-insensitively, and resolves each such pair. A pair whose entries are both files or both
 * folders, and whose paths each pass the validator's case-sensitive existence check, becomes a
 * single modify that keeps the removed entry's file guid. Any other pair is handed on as a
 * separate remove followed by a create. Every handled pair is taken out of the analysis result,
 * and the changeset service writes into the shared fast changeset cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Logging;
using Core.DB;
using Core.Models;
using Sync.Persistence;
using Sync.Services;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    public class RemoveRecreateCaseHandler : IRemoveRecreateCaseHandler
    {
        private readonly IChangesetService _changesetService;
        private readonly ILocalPathValidator _localPathValidator;
        private readonly ILogger _logger;

        public RemoveRecreateCaseHandler(ILocalPathValidator localPathValidator, ILogger logger,
            IChangesetService changesetService)
        {
            _localPathValidator = localPathValidator;
            _logger = logger;
            _changesetService = changesetService;
        }

        /// <summary>
        /// Mutates the passed analysis result by removing both entries of each handled group. The
        /// groups are materialized by ToList first, so removing entries inside the loop doesn't
        /// disturb the enumeration.
        /// </summary>
        public void HandleRemoveWithRecreate(ChangeSetAnalysisResult changeSetAnalysisResultList,
            IFastChangesetCache fastChangesetCache, CancellationToken token)
        {
            List<IGrouping<string, ChangeSetEntry>> removeRecreateCaseEntries =
                GetRemoveRecreateChangesetGroupEntries(changeSetAnalysisResultList);
            // Cancellation is checked only once, after grouping; after that the loop runs to the
            // end or to the first failure.
            token.ThrowIfCancellationRequested();

            foreach (var changesetGroup in removeRecreateCaseEntries)
            {
                try
                {
                    ChangeSetEntry removed = GetRemovedChangeSetEntry(changesetGroup);
                    ChangeSetEntry recreated = GetRecreatedChangeSetEntry(changesetGroup);
                    bool sameTypes = EntriesHaveSameType(changesetGroup);
                    bool sameCaseSensitivePath = EntriesHaveSamePathCaseSensitive(changesetGroup);

                    if (sameTypes && sameCaseSensitivePath)
                    {
                        _logger.Info(
                            "Found delete and create for path {0}. Case sensitive same path and type. Execute modify",
                            recreated.FileSystemEntry.Path);
                        // Copies the removed entry's FileGuid onto the created entry before it is
                        // retyped and handled as a modify.
                        recreated.FileSystemEntry.FileGuid = removed.FileSystemEntry.FileGuid;
                        recreated.ModificationType = ModificationType.Modify;
                        _changesetService.HandleSingleModify(recreated.FileSystemEntry, fastChangesetCache);
                    }
                    else
                    {
                        _logger.Info(
                            $"Found delete and create for path {recreated.FileSystemEntry.Path}," +
                            $" with same type {sameTypes} or same path {sameCaseSensitivePath} . " +
                            $"Execute both");
                        // For the same lower-cased path, the remove is always handled before the
                        // create.
                        _changesetService.HandleSingleRemove(removed.FileSystemEntry, fastChangesetCache);
                        _changesetService.HandleSingleCreate(recreated.FileSystemEntry, fastChangesetCache);
                    }

                    changeSetAnalysisResultList.Remove(removed);
                    changeSetAnalysisResultList.Remove(recreated);
                }
                catch (Exception e)
                {
                    // Tags the exception with the lower-cased group key and rethrows it with its
                    // original stack. Groups handled before the failure stay removed from the
                    // result.
                    e.Data["path"] = changesetGroup.Key;
                    throw;
                }
            }
        }

        private bool EntriesHaveSamePathCaseSensitive(IGrouping<string, ChangeSetEntry> changesetGroup)
        {
            // Each entry is checked against its own casing. For example, removed 'Doc.txt' and
            // created 'doc.txt' pass only if the validator confirms both casings; otherwise the
            // pair takes the remove-plus-create branch.
            return changesetGroup.All(x => _localPathValidator.ExistsCaseSensitive(x.FileSystemEntry.Path));
        }

        private static bool EntriesHaveSameType(IGrouping<string, ChangeSetEntry> changesetGroup)
        {
            // A file paired with a folder fails both checks.
            return changesetGroup.All(x => x.FileSystemEntry.IsFile) ||
                   changesetGroup.All(x => x.FileSystemEntry.IsFolder);
        }

        private static ChangeSetEntry GetRecreatedChangeSetEntry(IGrouping<string, ChangeSetEntry> changesetGroup)
        {
            // Single throws unless there is exactly one Create. The grouping filter guarantees
            // exactly one Create and one Remove per group.
            return changesetGroup.Single(c => c.ModificationType == ModificationType.Create);
        }

        private static ChangeSetEntry GetRemovedChangeSetEntry(IGrouping<string, ChangeSetEntry> changesetGroup)
        {
            return changesetGroup.Single(c => c.ModificationType == ModificationType.Remove);
        }

        private static List<IGrouping<string, ChangeSetEntry>> GetRemoveRecreateChangesetGroupEntries(
            ChangeSetAnalysisResult changeSetAnalysisResultList)
        {
            // Example: 'Docs\A.txt' removed and 'docs\a.txt' created share the key 'docs\a.txt'
            // and form one group. A path that is only created, or created twice, is dropped.
            return changeSetAnalysisResultList.Where(c => IsCreate(c) || IsRemove(c))
                .GroupBy(PathToLower())
                .Where(g => IsListedTwice(g) && HasDifferentModificationTypes(g))
                // order by count of path separators, so that for the next loop eventually removed folders
                // come before stuff that is deleted inside them
                .OrderBy(CountPathSeparator)
                .ToList();
        }

        private static bool HasDifferentModificationTypes(IGrouping<string, ChangeSetEntry> g)
        {
            return g.Any(c => c.ModificationType == ModificationType.Create)
                   && g.Any(c => c.ModificationType == ModificationType.Remove);
        }

        private static bool IsListedTwice(IGrouping<string, ChangeSetEntry> g)
        {
            // A path listed three times, such as remove, create, create, is left out entirely.
            return g.Count() == 2;
        }

        private static int CountPathSeparator(IGrouping<string, ChangeSetEntry> g)
        {
            // Only backslashes are counted; for example, 'a\b\c.txt' has depth 2. OrderBy is
            // stable, so groups of equal depth keep their analysis order.
            return g.First().FileSystemEntry.Path.Count(c => c == '\\');
        }

        private static Func<ChangeSetEntry, string> PathToLower()
        {
            // ToLower uses the current culture.
            return c => c.FileSystemEntry.Path.ToLower();
        }

        private static bool IsRemove(ChangeSetEntry c)
        {
            return c.ModificationType == ModificationType.Remove;
        }

        private static bool IsCreate(ChangeSetEntry c)
        {
            return c.ModificationType == ModificationType.Create;
        }
    }
}
