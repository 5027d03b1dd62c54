/*
 * Plain data holder pairing an entry's name with its parent path.
 */
namespace App.Core.Services;

public class FilesystemEntryInfo
{
    public string Name { get; init; } = string.Empty;
    public string ParentPath { get; init; } = string.Empty;
}
