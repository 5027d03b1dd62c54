/*
 * Fails with FolderNotWritable when the safe IO service reports the path as not writable; the
 * check is made against the path at validation time.
 */
using Core.Services;

namespace MultifolderFeature.Validation.ValidationRules;

public class NotWritableFolderRule : IMultifolderValidationRule
{
    private readonly ISafeIoService _safeIoService;

    public NotWritableFolderRule(ISafeIoService safeIoService)
    {
        _safeIoService = safeIoService;
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        return new MultifolderValidationResult(_safeIoService.IsFolderWritable(context.Path), MultifolderValidationError.FolderNotWritable);
    }
}
