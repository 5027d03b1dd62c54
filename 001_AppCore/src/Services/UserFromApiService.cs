/*
 * Loads the user from the API and hands it to whichever initialization strategy the provider picks
 * for the current state. It also syncs the WebDAV feature flag from the API into the cached user
 * and the stored user.
 */
using AutoMapper;

using Common.DB.Models;
using Common.UserManagement;

using Core.API;
using Core.Services;

using System.Threading.Tasks;

namespace App.Core.Services;

public interface IUserFromApiService
{
	Task InitializeUserWithRespectToApi();

	Task UpdateIsWebDavFeatureEnabled();
}

public class UserFromApiService : IUserFromApiService
{
	private readonly IUserApiRequest _userApiRequest;
	private readonly IUserCache _userCache;
	private readonly IUserFromDatabaseService _userFromDatabaseService;
	private readonly IUserInitializeStrategyProvider _userInitializeStrategyProvider;

	public UserFromApiService(
		IUserApiRequest userApiRequest,
		IUserCache userCache,
		IUserFromDatabaseService userFromDatabaseService,
		IUserInitializeStrategyProvider userInitializeStrategyProvider)
	{
		_userApiRequest = userApiRequest;
		_userCache = userCache;
		_userFromDatabaseService = userFromDatabaseService;
		_userInitializeStrategyProvider = userInitializeStrategyProvider;
	}

	public async Task InitializeUserWithRespectToApi()
	{
		User userFromApi = await _userApiRequest.GetUserInformationFromApi();

		_userInitializeStrategyProvider
			.GetStrategy(userFromApi)
			.Execute(userFromApi);
	}

	public async Task UpdateIsWebDavFeatureEnabled()
	{
		var currentUser = _userCache.GetCurrentUser();
		// Fetches the full API user, including features and tokens, just to compare one flag.
		var userFromApi = await _userApiRequest.GetUserInformationFromApi();

		// The database is written only when the flag differs, so an unchanged value causes no
		// write.
		if (currentUser.IsWebDavFeatureEnabled != userFromApi.IsWebDavFeatureEnabled)
		{
			currentUser.IsWebDavFeatureEnabled = userFromApi.IsWebDavFeatureEnabled;
			_userFromDatabaseService.UpdateDbUser(currentUser);
		}
	}
}
