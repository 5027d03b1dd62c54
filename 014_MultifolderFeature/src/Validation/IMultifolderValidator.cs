/*
 * Contract that validates a path for the shell extension add entry, for creation, and for creation
 * during onboarding.
 */
namespace MultifolderFeature.Validation;

public interface IMultifolderValidator
{
    MultifolderValidationResult CanShowAddForShellExtension(string path);
    MultifolderValidationResult CanCreateValidation(string path);
    MultifolderValidationResult CanCreateInOnboardingValidation(string path);
}
