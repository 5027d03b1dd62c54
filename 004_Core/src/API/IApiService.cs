namespace Core.API;

/// <summary>
/// The API service of the signed-in user's sync session.
/// </summary>
public interface IApiService : IBaseApiService
{
}
