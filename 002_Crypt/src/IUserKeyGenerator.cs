/*
 * Contract that produces a user key through Generate.
 */
namespace Crypt
{
    public interface IUserKeyGenerator
    {
        UserKey Generate();
    }
}
