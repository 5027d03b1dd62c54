/*
 * Container-name rule that passes only when neither a folder nor a file exists at the parent path
 * joined with the proposed name.
 */
using System.IO;
using System.Threading.Tasks;
using Common.Adapter;
namespace App.Core.Crypt;
public class ElementExistsValidationRule : IContainerNameValidationRule
{
    private readonly string _folderPath;
    private readonly IDirectory _directory;
    private readonly IFile _file;
    public ElementExistsValidationRule(string parentPath, string folderName, IDirectory directory, IFile file)
    {
        _folderPath = Path.Combine(parentPath, folderName);
        _directory = directory;
        _file = file;
    }
    public async Task<bool> IsValid()
    {
        // A same-named file also blocks creating the folder, yet it is still reported as
        // FolderAlreadyExists.
        return !_directory.Exists(_folderPath) && !_file.Exists(_folderPath);
    }
    public string GetErrorType()
    {
        return "FolderAlreadyExists";
    }
}
