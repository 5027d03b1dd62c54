/*
 * Applies the HTTP configuration through a single parameterless Configure call.
 */
namespace Core.HTTP
{
    public interface IHttpConfigurator
    {
        void Configure();
    }
}
