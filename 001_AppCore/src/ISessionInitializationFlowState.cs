/*
 * Only a contract: four read-only flags that callers query, and nine parameterless methods that
 * callers invoke to report startup, user-change, authentication and logout steps.
 */
namespace App.Core;

/// <summary>
/// Where the session's initialization, authentication and logout stand.
/// </summary>
public interface ISessionInitializationFlowState
{
    bool IsAuthenticated { get; }

    bool IsInitializing { get; }

    bool IsInitialStartDone { get; }

    bool LogoutInProgress { get; }

    void InitializingOnAppstart();

    void InitializingOnUserChange();

    void InitializeFinished();

    void Logout();

    void LogoutFinished();

    void InitialStartDone();

    void UserAuthenticated();

    void UnauthenticatedUser();

    void UnauthenticateOnLogout();
}
