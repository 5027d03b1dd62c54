/*
 * Contract that supplies three rule sets: one for the shell extension add entry, one for
 * multifolder creation and one for onboarding.
 */
namespace MultifolderFeature.Validation;

public interface IMultifolderValidationRuleProvider
{
    IEnumerable<IMultifolderValidationRule> GetCanShowAddInShellExtensionRules();

    IEnumerable<IMultifolderValidationRule> GetCreateMultifolderRules();

    IEnumerable<IMultifolderValidationRule> GetOnboardingRelevantRules();
}
