/*
 * Asynchronously initializes the user against the API and refreshes whether the WebDAV feature is
 * enabled.
 */
using System.Threading.Tasks;

namespace App.Core.Services;

public interface IUserFromApiService
{
    Task InitializeUserWithRespectToApi();
    Task UpdateIsWebDavFeatureEnabled();
}
