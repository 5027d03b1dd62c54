/*
 * Fails while the current session state is Disabled, and every other state passes. The state is
 * read on each call, so the result follows session changes.
 */
using Common.Enumerations;
using App.Core;

namespace MultifolderFeature.Validation.ValidationRules;

public class SyncNotDisabled : IMultifolderValidationRule
{
    private ISessionState _sessionState;

    public SyncNotDisabled(ISessionState sessionState)
    {
        _sessionState = sessionState;
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        return new MultifolderValidationResult(
            _sessionState.CurrentSessionStateValue != SessionStateValue.Disabled,
             MultifolderValidationError.GenericFailure);
    }
}
