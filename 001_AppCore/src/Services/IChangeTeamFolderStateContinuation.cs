namespace App.Core.Services;

/// <summary>
/// What a team folder state change interrupted by an error still has to do when it resumes.
/// </summary>
public interface IChangeTeamFolderStateContinuation
{
}
