/*
 * Joins any number of query parameter strings into one string.
 */
namespace Core.Services
{
    public interface IUriBuilder
    {
        string CombineQueryParams(params string[] queryParams);
    }
}
