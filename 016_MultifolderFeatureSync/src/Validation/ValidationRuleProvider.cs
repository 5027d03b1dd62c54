/*
 * Chooses the validation rules for a member. Crypt members get the same six crypt rules whether
 * the current store is the main one or a multifolder. Plain members in the main store get six
 * rules, except the sync folder root and, with team folder sync on, its "users" folder, which get
 * none. Plain members in a multifolder get four rules, unless their path is a cached multifolder
 * root, which gets none. Every rule is created by the factory on each call.
 */
using Core.Crypt;
using Core.Services;
using Common.DB.Models.BaseModels;
using Common.UserManagement;
using Sync.Persistence;
using Sync.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.IoC;

namespace MultifolderFeature.Sync.Validation
{
    public class ValidationRuleProvider : IValidationRuleProvider
    {
        private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
        private readonly IMultifolderRootCache _multifolderRootCache;
        private readonly ISyncDataStore _syncDataStore;
        private readonly IUserCache _userCache;
        private readonly IValidationRuleFactory _validationRuleFactory;

        public ValidationRuleProvider(ICryptMemberAnalyzer cryptMemberAnalyzer, IValidationRuleFactory validationRuleFactory, IUserCache userCache, ISyncDataStore syncDataStore, IMultifolderRootCache multifolderRootCache)
        {
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
            _validationRuleFactory = validationRuleFactory;
            _userCache = userCache;
            _syncDataStore = syncDataStore;
            _multifolderRootCache = multifolderRootCache;
        }

        public List<IValidationRule> GetValidationRules(IReadonlyBaseMember member, string localPath)
        {
            // Stores other than the main sync store are multifolders, so they take their own rule
            // set.
            if (!_syncDataStore.IsMainSync)
            {
                return MultifolderValidationRules(member, localPath);
            }

            return _cryptMemberAnalyzer.IsCryptMember(member) ? CryptMemberValidationRules(member, localPath) : PlainMemberValidationRules(member, localPath);
        }

        private List<IValidationRule> MultifolderValidationRules(IReadonlyBaseMember member,
            string localPath)
        {
            return _cryptMemberAnalyzer.IsCryptMember(member) ? CryptMemberValidationRules(member, localPath): 
                ValidationsForPlainMultifolderMember(member, localPath);
        }

        private List<IValidationRule> CryptMemberValidationRules(IReadonlyBaseMember member, string localPath)
        {
            // Crypt members skip the name, excluded-path and team folder rules. They get key and
            // decryption checks instead.
            return new List<IValidationRule>
            {
                _validationRuleFactory.GetAttributesValidationRule(member),
                _validationRuleFactory.GetHasUserKeyForContainerValidationRule(member),
                _validationRuleFactory.GetDecryptionValidationRule(member),
                _validationRuleFactory.GetValidHasKeyValidationRule(member),
                _validationRuleFactory.GetPathValidationRule(member, localPath),
                _validationRuleFactory.GetReservedWindowsFileNameValidationRule(member)
            };
        }

        private List<IValidationRule> PlainMemberValidationRules(IReadonlyBaseMember member, string localPath)
        {
            var currentInMemoryUser = default(InMemoryUser);
            // The bool result isn't checked. The helpers below read the user's properties
            // directly.
            _userCache.TryGetCurrentUser(out currentInMemoryUser);
            // The exemption uses an exact string match on the local path.
            if (PathIsSyncFolder(localPath, currentInMemoryUser) ||
                IsSpecialFolderOfTeamFolderSync(member, localPath, currentInMemoryUser))
            {
                return new List<IValidationRule>();
            }

            // Only plain members in the main store get the excluded-paths and team folder rules.
            return new List<IValidationRule>
            {
                _validationRuleFactory.GetNameValidationRule(member),
                _validationRuleFactory.GetExcludedPathsValidationRule(member, localPath),
                _validationRuleFactory.GetTeamFolderValidationRule(member, localPath),
                _validationRuleFactory.GetAttributesValidationRule(member),
                _validationRuleFactory.GetPathValidationRule(member, localPath),
                _validationRuleFactory.GetReservedWindowsFileNameValidationRule(member)
            };
        }

        private List<IValidationRule> ValidationsForPlainMultifolderMember(IReadonlyBaseMember member, string path)
        {
            // An exact, case-sensitive match against any cached multifolder root exempts the root
            // folder itself from all rules.
            if (_multifolderRootCache.GetRoots().Any(path.Equals))
            {
                return new List<IValidationRule>();
            }

            // Plain multifolder members get four of the six main-store rules and skip the
            // excluded-path and team folder checks.
            return new List<IValidationRule>
            {
                _validationRuleFactory.GetNameValidationRule(member),
                _validationRuleFactory.GetAttributesValidationRule(member),
                _validationRuleFactory.GetPathValidationRule(member, path),
                _validationRuleFactory.GetReservedWindowsFileNameValidationRule(member)  
            };
        }

        private static bool IsSpecialFolderOfTeamFolderSync(IReadonlyBaseMember member, string localPath, InMemoryUser currentInMemoryUser)
        {
            // Files are never the special folder.
            if (member.IsFile)
            {
                return false;
            }

            if (!currentInMemoryUser.IsTeamFolderSyncEnabled)
            {
                return false;
            }

            return PathIsUsersFolder(localPath, currentInMemoryUser);
        }

        private static bool PathIsSyncFolder(string localPath, InMemoryUser currentInMemoryUser)
        {
            return localPath == currentInMemoryUser.SyncFolderPath;
        }

        private static bool PathIsUsersFolder(string localPath, InMemoryUser currentInMemoryUser)
        {
            return localPath == System.IO.Path.Combine(currentInMemoryUser.SyncFolderPath, "users");
        }
    }
}
