/*
 * Flag-style contract: SetFilesystemChanged marks a change, IsDetected reports it, and Reset
 * clears it.
 */
namespace Sync.Services;

public interface IFilesystemChange
{
    void SetFilesystemChanged();
    bool IsDetected();
    void Reset();
}
