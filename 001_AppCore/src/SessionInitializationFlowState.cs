/*
 * Holds the boolean flags that Session reads and flips to track initialization, first start,
 * authentication and logout. Each method sets exactly one flag and does no locking of its own.
 * Session takes its locks around the IsInitializing check in Initialize, its reset in
 * FinalizeInitialization, and the LogoutInProgress changes.
 */
namespace App.Core;

public class SessionInitializationFlowState : ISessionInitializationFlowState
{
    public bool IsAuthenticated { get; private set; }

    public bool IsInitializing { get; private set; }

    public bool IsInitialStartDone { get; private set; }

    public bool LogoutInProgress { get; private set; }

    public void InitializingOnAppstart()
    {
        IsInitializing = true;
    }

    public void InitializingOnUserChange()
    {
        IsInitializing = true;
    }

    public void InitializeFinished()
    {
        IsInitializing = false;
    }

    public void Logout()
    {
        LogoutInProgress = true;
    }

    public void LogoutFinished()
    {
        LogoutInProgress = false;
    }

    /// <summary>
    /// No method resets IsInitialStartDone, so once set it stays true for this instance.
    /// </summary>
    public void InitialStartDone()
    {
        IsInitialStartDone = true;
    }

    public void UserAuthenticated()
    {
        IsAuthenticated = true;
    }

    public void UnauthenticatedUser()
    {
        IsAuthenticated = false;
    }

    public void UnauthenticateOnLogout()
    {
        IsAuthenticated = false;
    }
}
