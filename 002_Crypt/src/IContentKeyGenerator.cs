/*
 * Contract that produces a content key through Generate.
 */
namespace Crypt
{
    public interface IContentKeyGenerator
    {
        ContentKey Generate();
    }
}
