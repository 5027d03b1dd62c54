/*
 * Chooses which validation rules apply in each scenario and in what order. The shell extension
 * check uses only the pre-evaluation rules. Creating a multifolder adds the wizard rules after
 * them, and onboarding adds the onboarding rules after them. All rules come from the factory, and
 * the private lists are iterator methods, so a rule is built only when enumeration reaches it and
 * every new enumeration builds new rule objects.
 */
namespace MultifolderFeature.Validation
{
    public class MultifolderValidationRuleProvider : IMultifolderValidationRuleProvider
    {
        private readonly IMultifolderValidationRuleFactory _multifolderValidationRuleFactory;

        public MultifolderValidationRuleProvider(IMultifolderValidationRuleFactory multifolderValidationRuleFactory)
        {
            _multifolderValidationRuleFactory = multifolderValidationRuleFactory;
        }

        public IEnumerable<IMultifolderValidationRule> GetCanShowAddInShellExtensionRules()
        {
            return PreEvaluationRules();
        }

        public IEnumerable<IMultifolderValidationRule> GetCreateMultifolderRules()
        {
            // Concat is lazy too: the wizard rules are built only after every pre-evaluation rule
            // has been yielded.
            return PreEvaluationRules().Concat(WizardRelevantAddRules());
        }

        public IEnumerable<IMultifolderValidationRule> GetOnboardingRelevantRules()
        {
            return PreEvaluationRules().Concat(OnboardingWizardRelevantAddRules());
        }
        
        /// <summary>
        /// Shared prefix of all three public lists; changing it changes the shell extension, create
        /// and onboarding checks together.
        /// </summary>
        private IEnumerable<IMultifolderValidationRule> PreEvaluationRules()
        {
            yield return _multifolderValidationRuleFactory.GetNotPathTooLongRule();
            yield return _multifolderValidationRuleFactory.GetNotReadableFolderRule();
            yield return _multifolderValidationRuleFactory.GetNoFilesRule();
            yield return _multifolderValidationRuleFactory.GetNoSymlinkRule();
            yield return _multifolderValidationRuleFactory.GetNotRelatedToAliasRootRule();
            yield return _multifolderValidationRuleFactory.GetNotRelatedToMultifolderRule();
            yield return _multifolderValidationRuleFactory.GetNotExistingNameRule();
            yield return _multifolderValidationRuleFactory.GetNotRelatedToTeamfolderRule();
            yield return _multifolderValidationRuleFactory.GetNoSystemFolderRule();
            yield return _multifolderValidationRuleFactory.GetNoPublicFoldersRule();
            yield return _multifolderValidationRuleFactory.GetNoFenbeNixNameRule();
            yield return _multifolderValidationRuleFactory.GetNoFileSystemLinkRule();
            yield return _multifolderValidationRuleFactory.GetNoOtherSyncProviderRule();
            yield return _multifolderValidationRuleFactory.GetNoFolderNameWithCryptPrefixRule();
            yield return _multifolderValidationRuleFactory.GetSyncNotDisabled();
            yield return _multifolderValidationRuleFactory.NoBlacklistedNameRule();
        }

        /// <summary>
        /// Differs from the onboarding list by adding the crypt name conflict and remote-not-file
        /// rules instead of the blacklisted name rule.
        /// </summary>
        private IEnumerable<IMultifolderValidationRule> WizardRelevantAddRules()
        {
            yield return _multifolderValidationRuleFactory.GetNotWritableFolderRule();
            yield return _multifolderValidationRuleFactory.GetNotOnFat32DriveRule();
            yield return _multifolderValidationRuleFactory.GetNotOnLocalDriveRule();
            yield return _multifolderValidationRuleFactory.GetConflictWithMultifolderCryptNameRule();
            yield return _multifolderValidationRuleFactory.RemoteNotFileRule();
        }

        /// <summary>
        /// NoBlacklistedNameRule also appears in PreEvaluationRules, so GetOnboardingRelevantRules
        /// yields it twice, once from each list.
        /// </summary>
        private IEnumerable<IMultifolderValidationRule> OnboardingWizardRelevantAddRules()
        {
            yield return _multifolderValidationRuleFactory.GetNotWritableFolderRule();
            yield return _multifolderValidationRuleFactory.GetNotOnFat32DriveRule();
            yield return _multifolderValidationRuleFactory.GetNotOnLocalDriveRule();
            yield return _multifolderValidationRuleFactory.NoBlacklistedNameRule();
        }
    }
}
