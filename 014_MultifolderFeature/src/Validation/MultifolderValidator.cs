/*
 * Decides whether a local folder path may become a multifolder. Each public method only picks a
 * rule set from the provider (shell extension menu, creation or onboarding) and hands it to
 * Validate. Validate builds one ValidationContext that all the rules share. Rules run in the
 * provider's order and the first failure wins, so that ordering decides which error the caller
 * sees.
 */
using Common.Adapter;
using Common.Logging;
using Core.Services;

namespace MultifolderFeature.Validation;

public class MultifolderValidator : IMultifolderValidator
{
    private readonly IMultifolderValidationRuleProvider _multifolderValidationRuleProvider;
    private readonly IFileSystemEntryAnalyzer _fileSystemEntryAnalyzer;
    private readonly IDirectoryInfoFactory _directoryInfoFactory;
    private static ILogger _logger;

    public MultifolderValidator(IMultifolderValidationRuleProvider multifolderValidationRuleProvider, IFileSystemEntryAnalyzer fileSystemEntryAnalyzer, IDirectoryInfoFactory directoryInfoFactory, ILogger logger)
    {
        _multifolderValidationRuleProvider = multifolderValidationRuleProvider;
        _logger = logger;
        _fileSystemEntryAnalyzer = fileSystemEntryAnalyzer;
        _directoryInfoFactory = directoryInfoFactory;
    }

    public MultifolderValidationResult CanShowAddForShellExtension(string path)
    {
        return Validate(_multifolderValidationRuleProvider.GetCanShowAddInShellExtensionRules(), path);
    }

    public MultifolderValidationResult CanCreateValidation(string path)
    {
        return Validate(_multifolderValidationRuleProvider.GetCreateMultifolderRules(), path);
    }

    public MultifolderValidationResult CanCreateInOnboardingValidation(string path)
    {
        return Validate(_multifolderValidationRuleProvider.GetOnboardingRelevantRules(), path);
    }

    private MultifolderValidationResult Validate(IEnumerable<IMultifolderValidationRule> rules, string path)
    {
        // The directory info and the file system analysis are computed once here and reused by
        // every rule, so no rule repeats these lookups.
        var directoryInfo = _directoryInfoFactory.NewDirectoryInfo(path);
        var context = new ValidationContext
        {
            Path = path,
            DirectoryInfo = directoryInfo,
            FileSystemEntryAnalysis = _fileSystemEntryAnalyzer.Analyze(directoryInfo)
        };

        foreach (var rule in rules)
        {
            var validationResult = rule.Validate(context);
            // Stops at the first failing rule and returns that rule's own result with its specific
            // error, so later rules are never evaluated.
            if (!(bool)validationResult)
            {
                _logger.Debug($"{nameof(MultifolderValidator)} failed with rule {rule.GetType()}");
                return validationResult;
            }
        }

        // Reached when every rule passed or the set was empty; the error value only accompanies a
        // true result.
        return new MultifolderValidationResult(true, MultifolderValidationError.GenericFailure);
    }
}
