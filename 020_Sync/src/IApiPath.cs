/*
 * Declares converting a local path string to another path string through ToPath.
 */
namespace Sync;

public interface IApiPath
{
    string ToPath(string localPath);
}
