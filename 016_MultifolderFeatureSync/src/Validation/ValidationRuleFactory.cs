/*
 * Builds validation rules for sync members. The key and decryption rules come in two forms, and
 * each factory method picks one by the injected data store's IsMainSync flag: the plain rule for
 * the main sync, the multifolder variant otherwise. The other rules are built the same way in
 * every store, with the factory's injected services passed straight into their constructors.
 */
using Common.Adapter;
using Common.Adapter.PathTooLongValidator;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.UserManagement;
using Core.Crypt;
using Core.Services;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Services;

namespace MultifolderFeature.Sync.Validation;

public class ValidationRuleFactory : IValidationRuleFactory
{
    readonly IMemberNameValidator _memberNameValidator;
    readonly IPathTooLongValidator _pathTooLongValidator;
    readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
    readonly IUserKeyManager _userKeyManager;
    readonly IContainerKeyEncryptor _containerKeyEncryptor;
    readonly IExcludedPathChecker _excludedPathChecker;
    readonly IContentKeyDecryptorService _contentKeyDecryptorService;
    readonly IContentKeyEncryptor _contentKeyEncryptor;
    /// <summary>
    /// This store's IsMainSync flag decides which variant each key or decryption rule uses; the
    /// store itself is also passed into the local-key and team-folder rules.
    /// </summary>
    readonly ISyncDataStore _syncDataStore;
    readonly IUserCache _userCache;
    readonly IEnvironment _environment;

    public ValidationRuleFactory(IMemberNameValidator memberNameValidator,
        IPathTooLongValidator pathTooLongValidator,
        ICryptMemberAnalyzer cryptMemberAnalyzer,
        IUserKeyManager userKeyManager,
        IContainerKeyEncryptor containerKeyEncryptor,
        IExcludedPathChecker excludedPathChecker,
        IContentKeyDecryptorService contentKeyDecryptorService,
        IContentKeyEncryptor contentKeyEncryptor,
        ISyncDataStore syncDataStore,
        IUserCache userCache,
        IEnvironment environment)
    {
        _memberNameValidator = memberNameValidator;
        _pathTooLongValidator = pathTooLongValidator;
        _cryptMemberAnalyzer = cryptMemberAnalyzer;
        _userKeyManager = userKeyManager;
        _containerKeyEncryptor = containerKeyEncryptor;
        _excludedPathChecker = excludedPathChecker;
        _contentKeyDecryptorService = contentKeyDecryptorService;
        _contentKeyEncryptor = contentKeyEncryptor;
        _syncDataStore = syncDataStore;
        _userCache = userCache;
        _environment = environment;
    }

    public IValidationRule GetExcludedPathsValidationRule(IReadonlyBaseMember member, string localPath)
    {
        return new ExcludedPathsValidationRule(member, localPath, _excludedPathChecker);
    }

    public IValidationRule GetAttributesValidationRule(IReadonlyBaseMember member)
    {
        return new AttributesValidationRule(member);
    }

    public IValidationRule GetNameValidationRule(IReadonlyBaseMember member)
    {
        return new NameValidationRule(member, _memberNameValidator);
    }

    public IValidationRule GetPathValidationRule(IReadonlyBaseMember member, string localPath)
    {
        return new PathValidationRule(member, localPath, _pathTooLongValidator);
    }

    /// <summary>
    /// The multifolder variant runs the same check but hides a failure from the error list.
    /// </summary>
    public IValidationRule GetHasUserKeyForContainerValidationRule(IReadonlyBaseMember member)
    {
        if (_syncDataStore.IsMainSync)
        {
            return new HasUserKeyForContainerValidationRule(member, _cryptMemberAnalyzer, _userKeyManager);
        }
        
        return new HasUserKeyForContainerMultifolderValidationRule(member, _cryptMemberAnalyzer, _userKeyManager);
    }

    /// <summary>
    /// Picks the decryption rule by the same IsMainSync test as the other key-related rules.
    /// </summary>
    public IValidationRule GetDecryptionValidationRule(IReadonlyBaseMember member)
    {
        if (_syncDataStore.IsMainSync)
        {
            return new DecryptionValidationRule(member);
        }

        return new DecryptionMultifolderValidationRule(member);
    }

    /// <summary>
    /// Picks a rule by both member type and store kind, giving four valid combinations. Cases are
    /// tested in order, so a member matching IReadonlyLocalMember is handled before the ApiMember
    /// patterns are tried. For example, an ApiMember in a multifolder store gets
    /// HasValidApiKeyMultifolderValidationRule.
    /// </summary>
    public IValidationRule GetValidHasKeyValidationRule(IReadonlyBaseMember member)
    {
        switch (member)
        {
            case IReadonlyLocalMember localMember when _syncDataStore.IsMainSync:
                return new HasValidLocalKeyValidationRule(localMember, _contentKeyDecryptorService, _cryptMemberAnalyzer, _containerKeyEncryptor, _userKeyManager, _syncDataStore);
            case IReadonlyLocalMember localMember when !_syncDataStore.IsMainSync:
                return new HasValidLocalKeyMultifolderValidationRule(localMember, _contentKeyDecryptorService, _cryptMemberAnalyzer, _containerKeyEncryptor, _userKeyManager, _syncDataStore);
            case ApiMember apiMember when _syncDataStore.IsMainSync:
                return new HasValidApiKeyValidationRule(apiMember, _contentKeyDecryptorService, _contentKeyEncryptor, _cryptMemberAnalyzer);
            case ApiMember apiMember when !_syncDataStore.IsMainSync:
                return new HasValidApiKeyMultifolderValidationRule(apiMember, _contentKeyDecryptorService, _contentKeyEncryptor, _cryptMemberAnalyzer);
            // Any member that is neither a local member nor an ApiMember ends here and gets an
            // ArgumentException naming its runtime type.
            default:
                throw new System.ArgumentException($"Type {member.GetType()} not supported");
        }
    }

    public IValidationRule GetTeamFolderValidationRule(IReadonlyBaseMember member, string localPath)
    {
        // The boolean result of TryGetCurrentUser is not checked, so the rule is built with
        // whatever value the out parameter holds, whether or not a user was found.
        _userCache.TryGetCurrentUser(out var user);

        return new TeamFolderValidationRule(member, localPath, user, _syncDataStore);
    }

    /// <summary>
    /// The environment is passed to the rule, which applies the reserved Windows file name check.
    /// </summary>
    public IValidationRule GetReservedWindowsFileNameValidationRule(IReadonlyBaseMember baseMember)
    {
        return new ReservedWindowsFileNameValidationRule(baseMember, _environment);
    }
}
