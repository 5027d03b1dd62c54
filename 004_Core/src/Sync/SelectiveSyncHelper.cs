/*
 * Decides whether an item may be picked in the selective-sync tree. The item must be a readable
 * folder that has an API pid, and if its content is encrypted, a user key must be available.
 */
using System;
using Common.Adapter;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Core.Crypt;
using Core.Extensions;
using Core.Utils;
using Core.Utils.EventManagement;

namespace Core.Sync
{
    public class SelectiveSyncHelper : ISelectiveSyncHelper
    {
        private readonly IUserKeyManager _userKeyManager;
        
        public SelectiveSyncHelper(IUserKeyManager userKeyManager)
        {
            _userKeyManager = userKeyManager;
        }
        
        public bool IsSelectableInTreeView(IReadonlyBaseMember baseMember)
        {
            // The && short-circuits, so the encryption test and its type check run only for
            // readable folders that have a pid.
            return IsReadableApiFolder(baseMember) && !IsCryptElementWhileHavingNoUserKey(baseMember);
        }

        private static bool IsReadableApiFolder(IReadonlyBaseMember baseMember)
        {
            return baseMember.IsFolder && baseMember.Readable && baseMember.Pid != null;
        }

        private bool IsCryptElementWhileHavingNoUserKey(IReadonlyBaseMember baseMember)
        {
            return IsToBeDecrypted(baseMember) && !_userKeyManager.HasUserKey;
        }

        /// <summary>
        /// LocalMember uses its stored flag and ApiMember is tested through IsCryptMember. Any
        /// other implementation throws ArgumentException.
        /// </summary>
        private static bool IsToBeDecrypted(IReadonlyBaseMember baseMember)
        {
            return baseMember switch
            {
                LocalMember localMember => localMember.IsCrypt,
                ApiMember apiMember => apiMember.IsCryptMember(),
                _ => throw new ArgumentException("Parameter should be either LocalMember or ApiMember.", nameof(baseMember)),
            };
        }
    }
}
