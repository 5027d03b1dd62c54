/*
 * Fails with ExistingFile when the user's remote home directory already holds a file, not a
 * directory, whose name matches the candidate's last path segment, ignoring case under the current
 * culture. The synchronous Validate wraps the asynchronous remote lookup and bounds it with a
 * timeout.
 */
using Core.API;
using Common.UserManagement;
using Common.Adapter;

namespace MultifolderFeature.Validation.ValidationRules;

public class RemoteNotFileRule : IMultifolderValidationRule
{
    private readonly IUserCache _userCache;
    private readonly IDirInfoProvider _dirInfo;
    private readonly IPath _path;

    public RemoteNotFileRule(
        IDirInfoProvider dirInfo,
        IUserCache userCache,
        IPath path)
    {
        _dirInfo = dirInfo;
        _userCache = userCache;
        _path = path;
    }
    
    public MultifolderValidationResult Validate(ValidationContext context)
    {
        // Task.Run starts the lookup on the thread pool, so its continuations do not need the
        // calling thread that blocks in the wait below.
        var validationTask = Task.Run(() => ValidateAsync(context));
        // A faulted task makes WaitAll rethrow as an AggregateException; the rule then fails with
        // GenericFailure.
        bool isCompletedSuccessfully;
        try
        {
            isCompletedSuccessfully = Task.WaitAll(new[] { validationTask }, TimeSpan.FromMilliseconds(5000));
        }
        catch (AggregateException)
        {
            isCompletedSuccessfully = false;
        }
        // If the lookup is still running after 5000 ms, the rule fails with GenericFailure; the
        // task is not cancelled and keeps running in the background.
        return isCompletedSuccessfully
            ? validationTask.Result
            : new MultifolderValidationResult(false, MultifolderValidationError.GenericFailure);
    }

    private async Task<MultifolderValidationResult> ValidateAsync(ValidationContext context)
    {
        if (!_userCache.TryGetCurrentUser(out var user))
        {
            return new MultifolderValidationResult(false, MultifolderValidationError.GenericFailure);
        }

        var apiRootMember = await _dirInfo.GetDirInfoByPath(user.Home, false);

        if (IsNameConflictWithFile(context, apiRootMember))
        {
            return new MultifolderValidationResult(false, MultifolderValidationError.ExistingFile);
        }

        return MultifolderValidationResult.Succeed();
    }

    private bool IsNameConflictWithFile(ValidationContext context, GetDirInfoResponse apiRootMember)
    {
        // Directory members are skipped, so a remote folder with the same name does not block.
        var namesAreEqual = apiRootMember.Members.Any(m => !m.TypeIsDir && NamesAreEqual(context, m));
        return namesAreEqual;
    }

    private bool NamesAreEqual(ValidationContext context, DirMember m)
    {
        return string.Equals(m.Name, _path.GetFileName(context.Path), StringComparison.CurrentCultureIgnoreCase);
    }
}
