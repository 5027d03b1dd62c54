/*
 * Fails when the deepest path the folder's download cache would produce is too long according to
 * the safe IO service.
 */
using Core.Services;

namespace MultifolderFeature.Validation.ValidationRules;

public class NotPathTooLongRule : IMultifolderValidationRule
{
    private readonly ISafeIoService _safeIoService;

    public NotPathTooLongRule(ISafeIoService safeIoService)
    {
        _safeIoService = safeIoService;
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        var pathWithDownloadCache = PathWithDownloadCache(context);
        return new MultifolderValidationResult(!_safeIoService.IsPathTooLong(pathWithDownloadCache), MultifolderValidationError.GenericFailure);
    }

    private string PathWithDownloadCache(ValidationContext context)
    {
        // Appends ".cache" and a fresh 36-character GUID to the folder's full name; e.g.
        // "C:\Data\Work" becomes "C:\Data\Work\.cache\" plus the GUID.
        return Path.Combine(TranslateShortenedPathToFullName(context), ".cache", Guid.NewGuid().ToString());
    }

    private string TranslateShortenedPathToFullName(ValidationContext context)
    {
        return context.DirectoryInfo.FullName;
    }
}
