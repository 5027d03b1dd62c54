/*
 * Adds a count to the name in a file path and returns the resulting path.
 */
namespace App.Core.BackupAndRestore;

public interface IContactFilenameCounter
{
    string AddCountToFilename(string filePath);
}
