/*
 * Rejects a folder whose own name equals an entry of a fixed blacklist, the app's camera upload
 * folder name or ".cache", using an ordinal comparison that ignores case.
 */
using Common.Services.AppService;

namespace MultifolderFeature.Validation.ValidationRules;

public class NoBlacklistedNameRule : IMultifolderValidationRule
{
    private readonly string[] _nameBlacklist;

    public NoBlacklistedNameRule(IAppService appService)
    {
        // The camera upload name is read once at construction, so this instance keeps the value it
        // saw then; for example, ".CACHE" is rejected.
        _nameBlacklist = new[] { appService.CameraUploadFolderName, ".cache" };
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        return new MultifolderValidationResult(IsSuccessValid(context), MultifolderValidationError.GenericFailure);
    }

    private bool IsSuccessValid(ValidationContext context)
    {
        return !_nameBlacklist.Any(s => string.Equals(s, context.DirectoryInfo.Name, StringComparison.OrdinalIgnoreCase));
    }
}
