/*
 * Turns the validation of an ApiMember into a syncable-state result. GetState keeps the full
 * validation result and maps its IsValid flag to ToSyncable or ToUnsyncable.
 */
using System;
using Common.DB.Models;
using Common.Enumerations;
using Core.Services;
using Sync.Synchronization;

namespace Sync.Services
{
    public class SyncableStateChangeService : ISyncableStateChangeService
    {
        private readonly IValidateMemberService _validateMemberService;


        public SyncableStateChangeService(IValidateMemberService validateMemberService)
        {
            _validateMemberService = validateMemberService;
        }

        public SyncableState GetState(ApiMember apiMember)
        {
            var apiResult = CheckCanSyncApi(apiMember);

            return new SyncableState { ApiResult = apiResult, Result = GetCanSyncState(apiResult.IsValid) };
        }

        public ValidationMemberResult CheckCanSyncApi(ApiMember apiMember)
        {
            // A null member throws ArgumentException here instead of reaching the validator.
            if (apiMember == null)
            {
                throw new ArgumentException("Cannot use null as apiMember in GetState");
            }

            return _validateMemberService.ValidateCanBeSynced(apiMember);
        }

        private static SyncableStateChange GetCanSyncState(bool canSyncApi)
        {
            // Example: a valid result gives ToSyncable, and an invalid one gives ToUnsyncable.
            return !canSyncApi ? SyncableStateChange.ToUnsyncable : SyncableStateChange.ToSyncable;
        }
    }
}
