/*
 * Passes only for an existing directory whose entries can be enumerated. A missing directory fails
 * at once, without attempting the enumeration.
 */
using Common.Logging;
using Core.Services;

namespace MultifolderFeature.Validation.ValidationRules;

public class NotReadableFolderRule : IMultifolderValidationRule
{
    private readonly ILogger _logger;
    private readonly ISafeIoService _safeIoService;

    public NotReadableFolderRule(ILogger logger, ISafeIoService safeIoService)
    {
        _logger = logger;
        _safeIoService = safeIoService;
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        if (!_safeIoService.DirectoryExists(context.Path))
        {
            return MultifolderValidationResult.Fail();
        }

        // Any exception from the enumeration call makes the rule fail. Access denial fails
        // silently, and every other exception is also logged as a warning.
        try
        {
            context.DirectoryInfo.EnumerateFileSystemInfos();
            return MultifolderValidationResult.Succeed();
        }
        catch (UnauthorizedAccessException)
        {
            // folder not readable
        }
        catch (Exception e)
        {
            _logger.Warn($"Unexpected exception while validating folder {context.Path}", e);
        }

        return MultifolderValidationResult.Fail();
    }
}
