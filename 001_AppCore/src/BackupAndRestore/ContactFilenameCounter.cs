/*
 * Finds a file path that is not taken yet by inserting " (n)" before the extension. Existence is
 * checked through the injected IFile.
 */
using Common.Adapter;

namespace App.Core.BackupAndRestore;

public class ContactFilenameCounter : IContactFilenameCounter
{
    private readonly IFile _file;

    public ContactFilenameCounter(
        IFile file)
    {
        _file = file;
    }

    public string AddCountToFilename(string filePath)
    {
        // A path that is still free comes back unchanged, with no counter added.
        if (!_file.Exists(filePath))
        {
            return filePath;
        }

        var name = Path.GetFileNameWithoutExtension(filePath);
        var extension = Path.GetExtension(filePath);
        var parentPath = GetParentPath(filePath);
        
        return GetNextPath(
            name: name, 
            extension: extension, 
            parentPath: parentPath);
    }

    /// <summary>
    /// Cuts the file name off the end of the path and keeps the trailing separator, so "dir/a.vcf"
    /// gives "dir/".
    /// </summary>
    private static string GetParentPath(string filePath)
    {
        var fileNameLength = Path.GetFileName(filePath).Length;
        return filePath.Remove(
            filePath.Length - fileNameLength, 
            fileNameLength);
    }

    /// <summary>
    /// Starts at count 1 and recurses with the next count while the candidate exists. With "a
    /// (1).vcf" already taken, the result is "a (2).vcf". The loop body always returns, so each
    /// call checks only one candidate.
    /// </summary>
    private string GetNextPath(
        string name, 
        string extension, 
        string parentPath, 
        int count = 1)
    {
        var filename = $"{name} ({count}){extension}";
        var path = Path.Combine(parentPath, filename);

        while (_file.Exists(path))
        {
            return GetNextPath(
                name: name, 
                extension: extension, 
                parentPath: parentPath, 
                count: ++count);
        }

        return path;
    }
}
