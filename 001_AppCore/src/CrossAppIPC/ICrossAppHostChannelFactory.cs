/*
 * Creates a proxy to the cross-app host at a given URI.
 */
namespace App.Core.CrossAppIPC
{
    public interface ICrossAppHostChannelFactory
    {
        ICrossAppHost CreateChannel(Uri uri);
    }
}
