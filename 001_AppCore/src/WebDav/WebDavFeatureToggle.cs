using App.Core.WebDav.StateMachine;

namespace App.Core.WebDav;

/// <summary>
/// Drives the WebDAV state machine for a session: it starts in FeatureNotAvailable, which
/// EnableFeature leaves as the user's flags say, and Deactivate returns to.
/// </summary>
public class WebDavFeatureToggle : IWebDavFeatureToggle
{
    private readonly IWebDavStateContext _context;

    public WebDavFeatureToggle(IWebDavStateContext context)
    {
        _context = context;
    }

    public void EnableFeature()
    {
        // FeatureNotAvailable is also the state before the first Initialize, which has no state
        // object yet.
        if (_context.State == WebDavStates.FeatureNotAvailable)
        {
            _context.Initialize();
        }

        _context.EnableFeature();
    }

    public void Deactivate()
    {
        if (_context.State == WebDavStates.FeatureNotAvailable) return;

        _context.UninitializeFeature();
    }
}
