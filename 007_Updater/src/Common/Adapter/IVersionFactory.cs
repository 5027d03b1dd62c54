/*
 * Builds an IVersion wrapper from a version string such as "1.2.3".
 */
namespace Updater.Common.Adapter
{
    public interface IVersionFactory
    {
        IVersion New(string version);
    }
}
