/*
 * Marks a member as excluded when it is missing locally, can be neither read nor written, and is a
 * direct child of the root whose name is neither "users" nor ".appdata". Local presence is judged
 * by Luid. A local member uses its own Luid. An ApiMember uses the Luid of the local record found
 * by its Pid. Each instance builds its own ExclusionPathAnalyzer from the given user.
 */
using System;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Common.UserManagement;
using Core.Services;
using Sync.Persistence;
using Sync.Synchronization;

namespace Sync.Services
{
    public class TeamFolderValidationRule : IValidationRule
    {
        private readonly IExclusionPathAnalyzer _exclusionPathAnalyzer;
        private readonly IReadonlyBaseMember _member;
        private readonly string _path;
        private readonly ISyncDataStore _syncDataStore;

        public TeamFolderValidationRule(IReadonlyBaseMember member, string path, InMemoryUser currentInMemoryUser,
            ISyncDataStore syncDataStore)
        {
            _member = member;
            _path = path;
            _syncDataStore = syncDataStore;
            _exclusionPathAnalyzer = new ExclusionPathAnalyzer(currentInMemoryUser);
        }

        public ValidationMemberResult Validate()
        {
            var validationMemberResult = new ValidationMemberResult();
            
            // DoesNotExistLocally runs first for every member, so an unsupported member type
            // throws even when it is readable; the && chain stops at the first false.
            if (DoesNotExistLocally() && IsUnreadableAndUnwritable() && IsTeamFolder())
            {
                validationMemberResult.ValidationErrors.Add(OperationExecutionError.ExcludedMember);
            }

            return validationMemberResult;
        }

        private bool DoesNotExistLocally()
        {
            switch (_member)
            {
                // Matched against the interface, so any IReadonlyLocalMember implementation
                // qualifies, while only the concrete ApiMember type takes the next case.
                case IReadonlyLocalMember localMember:
                    return localMember.Luid == null;

                case ApiMember apiMember:
                    return DoesNotExistLocallyByApiMember(apiMember);

                default:
                    throw new ArgumentException(nameof(_member));
            }
        }

        private bool DoesNotExistLocallyByApiMember(ApiMember apiMember)
        {
            // Both a missing local record for the Pid and a record with a null Luid count as not
            // existing locally.
            return _syncDataStore.FindLocalByPid(apiMember.Pid)?.Luid == null;
        }

        private bool IsTeamFolder()
        {
            return IsRootMember() && !IsExcluded();
        }

        private bool IsRootMember()
        {
            // The root-child test uses the path given to the constructor, not the member's name.
            return _exclusionPathAnalyzer.IsRootChild(_path);
        }

        private bool IsUnreadableAndUnwritable()
        {
            return !_member.Readable && !_member.Writable;
        }

        private bool IsExcluded()
        {
            return _member.Name == "users" || _member.Name == ".appdata";
        }
    }
}
