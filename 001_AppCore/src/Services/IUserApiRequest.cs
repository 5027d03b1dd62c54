/*
 * Fetches user information from the API asynchronously and returns it as a User.
 */
using System.Threading.Tasks;
using Common.DB.Models;

namespace App.Core.Services;

public interface IUserApiRequest
{
    Task<User> GetUserInformationFromApi();
}
