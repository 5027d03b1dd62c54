/*
 * Fails with CryptConflict when the candidate folder's name matches a crypt entry directly under
 * the current user's alias root in the local snapshot, ignoring case under the current culture.
 * The lookup goes from the user to the alias folder path, then its luid, the snapshot record and
 * that record's children. If any step yields nothing, the rule passes.
 */
using Common.DB.Models;
using Common.UserManagement;
using Core.DB;
using Core.Services;

namespace MultifolderFeature.Validation.ValidationRules;

public class ConflictWithMultifolderCryptNameRule : IMultifolderValidationRule
{
    private readonly ILuidFactory _luidFactory;
    private readonly ILocalSnapshotRepository _localSnapshotRepository;
    private readonly IUserCache _userCache;

    public ConflictWithMultifolderCryptNameRule(IUserCache userCache,
        ILuidFactory luidFactory,
        ILocalSnapshotRepository localSnapshotRepository)
    {
        _userCache = userCache;
        _luidFactory = luidFactory;
        _localSnapshotRepository = localSnapshotRepository;
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        return new MultifolderValidationResult(IsSuccessValid(context), MultifolderValidationError.CryptConflict);
    }

    private bool IsSuccessValid(ValidationContext context)
    {
        return FindConflictingCryptMember(context) == null;
    }

    private LocalMember? FindConflictingCryptMember(ValidationContext context)
    {
        if (!_userCache.TryGetCurrentUser(out var user))
        {
            return null;
        }

        var aliasRoot = _luidFactory.SafeGetLuidByPath(user.CurrentAliasFolderPath);

        if (string.IsNullOrWhiteSpace(aliasRoot))
        {
            return null;
        }

        var localAliasRoot = _localSnapshotRepository.GetByLuid(aliasRoot);

        if (localAliasRoot == null)
        {
            return null;
        }

        var aliasRootChildren = _localSnapshotRepository.GetByParentId(localAliasRoot.Id);

        if (!aliasRootChildren.Any())
        {
            return null;
        }

        // Only direct children marked IsCrypt count, so a plain folder with the same name does not
        // block. For example, a crypt child named "Vault" blocks the candidate "C:\Data\vault".
        return aliasRootChildren.Where(m => m.IsCrypt)
            .FirstOrDefault(member =>
                string.Equals(member.Name, context.DirectoryInfo.Name, StringComparison.CurrentCultureIgnoreCase));
    }
}
