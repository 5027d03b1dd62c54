/*
 * Decides whether a folder known to the sync database is missing from disk in a way that calls for
 * unsubscribing it. The path must be absent under a case-sensitive check. The member must also
 * have a Luid (it existed locally) and a Pid (it exists remotely), and it must be readable and
 * writable. The checks short-circuit left to right, so the path check runs first.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Sync.Services;

namespace Sync.InvalidLocalInfrastructureHandling;

public class MissingFolderValidation : IMissingFolderValidation
{
    private readonly ILocalPathService _localPathService;
    private readonly ILocalPathValidator _localPathValidator;

    public MissingFolderValidation(ILocalPathService localPathService, ILocalPathValidator localPathValidator)
    {
        _localPathService = localPathService;
        _localPathValidator = localPathValidator;
    }

    public bool IsFolderUnexpectedlyMissing(IReadonlyLocalMember localMember)
    {
        return IsPathLocallyMissing(localMember) && DidLocallyExist(localMember) && DoesExistRemotely(localMember) &&
               IsReadableAndWriteable(localMember);
    }

    /// <summary>
    /// Public because MissingUsersfolderDetection uses only this check. A folder whose on-disk name
    /// differs only in case counts as missing.
    /// </summary>
    public bool IsPathLocallyMissing(IReadonlyLocalMember localMember)
    {
        var path = _localPathService.GetLocalPath(localMember);
        return !_localPathValidator.ExistsCaseSensitive(path);
    }

    private static bool DidLocallyExist(IReadonlyLocalMember localMember)
    {
        return localMember.Luid != null;
    }

    private static bool DoesExistRemotely(IReadonlyBaseMember localMember)
    {
        return localMember.Pid != null;
    }

    private static bool IsReadableAndWriteable(IReadonlyBaseMember localMember)
    {
        return localMember.Readable && localMember.Writable;
    }
}
