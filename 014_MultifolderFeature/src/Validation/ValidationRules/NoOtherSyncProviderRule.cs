/*
 * Fails when the path, or an ancestor above the drive root, belongs to another sync provider. That
 * means either a folder named exactly after a provider identifier, or a desktop.ini whose text
 * contains one, ignoring case.
 */
using Common.Adapter;

namespace MultifolderFeature.Validation.ValidationRules;

public class NoOtherSyncProviderRule : IMultifolderValidationRule
{
    private readonly string[] _syncProviderIdentifier = { "OneDrive", "GoogleDrive", "DropBox" };
    private const string DesktopIni = "desktop.ini";

    private readonly IFile _fileAdapter;
    private readonly IPath _pathAdapter;

    public NoOtherSyncProviderRule(IFile fileAdapter, IPath pathAdapter)
    {
        _fileAdapter = fileAdapter;
        _pathAdapter = pathAdapter;
    }

    public MultifolderValidationResult Validate(ValidationContext context)
    {
        return new MultifolderValidationResult(CheckDesktopIniFileRecursively(context.Path), MultifolderValidationError.GenericFailure);
    }

    private bool CheckDesktopIniFileRecursively(string path)
    {
        var found = false;
        var currentPath = path;

        // Walks upward by cutting at the last separator until the path is three characters or
        // shorter, so a drive root is never examined. For example, "C:\Users\me\OneDrive\Docs"
        // checks Docs, then OneDrive, which matches and ends the loop.
        while (!found && currentPath.Length > 3)
        {
            found = CheckForName(currentPath);
            if (!found) found = CheckForDesktopIni(currentPath);

            currentPath = currentPath.Remove(currentPath.LastIndexOf(_pathAdapter.DirectorySeparatorChar));
        }

        return !found;
    }

    private bool CheckForDesktopIni(string currentPath)
    {
        var filePath = _pathAdapter.Combine(currentPath, DesktopIni);
        if (!_fileAdapter.Exists(filePath)) return false;

        var content = _fileAdapter.ReadAllText(filePath);
        return _syncProviderIdentifier.Any(identifier => content.Contains(identifier, StringComparison.OrdinalIgnoreCase));
    }

    private bool CheckForName(string currentPath)
    {
        var name = _pathAdapter.GetFileName(currentPath);
        // Name matching is exact and case-sensitive, so a folder named "onedrive" is caught only
        // through a desktop.ini.
        return _syncProviderIdentifier.Contains(name);
    }
}
