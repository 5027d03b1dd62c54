/*
 * Maps a name to a conflicting name, returned as a new string.
 */
namespace Sync.Services;

public interface IConflictNameProvider
{
    string GetConflictingName(string name);
}
