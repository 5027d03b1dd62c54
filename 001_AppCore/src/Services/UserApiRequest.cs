/*
 * Assembles a full user record from the API. Basic user info is mapped to the database model,
 * feature flags and settings come from a features call, and the current refresh and access tokens
 * come from the OAuth service. Space information for all users is refreshed along the way.
 */
using AutoMapper;

using Common.DB.Models;

using Core.API;

using System.Linq;
using System.Threading.Tasks;

namespace App.Core.Services;

public interface IUserApiRequest
{
	Task<User> GetUserInformationFromApi();
}

public class UserApiRequest : IUserApiRequest
{
	private readonly IApiService _apiService;
	private readonly IOAuthService _oAuthService;
	private readonly IUserSpaceService _userSpaceService;
	private readonly IMapper _mapper;

	public UserApiRequest(IApiService apiService, IOAuthService oAuthService, IUserSpaceService userSpaceService, IMapper mapper)
	{
		_apiService = apiService;
		_oAuthService = oAuthService;
		_userSpaceService = userSpaceService;
		_mapper = mapper;
	}

	public async Task<User> GetUserInformationFromApi()
	{
		var userFromApi = await GetUserInfoFromApi();
		var getFeaturesResponse = await _apiService.ExecuteWithAccessTokenAsync(new GetFeatures());
		
		userFromApi.FenbeNixSkin = getFeaturesResponse.Skin;
		userFromApi.FenbeNixLanguage = getFeaturesResponse.Language;
		userFromApi.ShareTTLInSeconds = getFeaturesResponse.ShareTTLInSeconds;
		userFromApi.SharelinkTTLInSeconds = getFeaturesResponse.SharelinkTTLInSeconds;
		userFromApi.HasBackupEnabled = getFeaturesResponse.BackupAndRestoreEnabled;
		// WebDAV availability is true only when the protocols hold webdav, matched
		// case-sensitively.
		userFromApi.HasWebDavFeature = getFeaturesResponse.Protocols.Contains("webdav");
		userFromApi.HasCryptEnabled = getFeaturesResponse.CryptEnabled;
		userFromApi.NagAccountDetails = getFeaturesResponse.NagAccountDetails;

		await _userSpaceService.UpdateAllUsersSpaceInformation();

		// The refresh token is read synchronously while the access token is awaited; both take the
		// Model of the OAuth result, are stored as strings, and the access token's expiration date
		// is stored with them.
		var getRefreshToken = _oAuthService.GetRefreshToken();
		RefreshToken refreshToken = getRefreshToken.Model;

		var getAccessToken = await _oAuthService.GetAccessToken();
		AccessToken accessToken = getAccessToken.Model;

		userFromApi.RefreshToken = refreshToken.ToString();
		userFromApi.AccessToken = accessToken.ToString();
		userFromApi.AccessTokenExpirationDate = accessToken.ExpirationDate;
		return userFromApi;
	}

	private async Task<User> GetUserInfoFromApi()
	{
		var userInfo = await _apiService.ExecuteWithAccessTokenAsync(new GetUserInfo());
		return _mapper.Map<User>(userInfo);
	}
}
