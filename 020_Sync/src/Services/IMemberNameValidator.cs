/*
 * Validation checks, each returning a bool: symbols in a name or in a full path, file and folder
 * name lengths, and whether an nhash is valid for a name.
 */
namespace Sync.Services
{
    public interface IMemberNameValidator
    {
        bool SymbolsInNameAreValid(string path);
        bool SymbolsInFullPathAreValid(string path);
        bool FileNameLengthIsValid(string filename);
        bool FolderNameLengthIsValid(string foldername);
        bool NhashForNameIsValid(string nhash, string name);
    }
}
