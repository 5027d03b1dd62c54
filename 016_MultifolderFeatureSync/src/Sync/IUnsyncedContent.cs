/*
 * Contract with two boolean checks, one taking a root path and one taking a pid.
 */
namespace MultifolderFeature.Sync.Sync
{
    public interface IUnsyncedContent
    {
        bool Exists(string rootPath);
        bool IsR2LMoveAgainstSyncOrder(string pid);
    }
}
