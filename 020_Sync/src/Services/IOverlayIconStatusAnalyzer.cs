/*
 * Decides for a path whether to show the in-sync, to-sync or failed icon, and whether the path is
 * a crypt element.
 */
namespace Sync.Services;

// ReSharper disable once InconsistentNaming
public interface IOverlayIconStatusAnalyzer
{
    bool ShouldShowInSyncIcon(string fullPath);

    bool ShouldShowToSyncIcon(string fullPath);

    bool ShouldShowFailedIcon(string path);

    bool IsCryptElement(string path);
}
