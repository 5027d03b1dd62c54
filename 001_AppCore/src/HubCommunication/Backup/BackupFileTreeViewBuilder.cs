/*
 * Builds the folder tree that the UI uses to choose backup sources, and marks each folder checked,
 * mixed or unchecked against saved root paths and file paths. BuildTrees first drops saved paths
 * whose directories no longer exist, then passes every drive root to HandleChildDirectory. That
 * method recurses only into directories that lie on the way to a saved path; all other directories
 * become folder nodes with no children, which LoadNodesForPath can expand later when the UI asks
 * for them. An expanded folder starts its child list with a files node standing for the files
 * directly inside it. Errors on a single directory are logged at debug level, and that directory
 * is left out.
 */
using Common.Adapter;
using Common.Logging;
using App.Core.BackupAndRestore;
using Hub.Common.MessageData;
using System.IO;

namespace App.Core.HubCommunication.Backup;

public class BackupFileTreeViewBuilder : IBackupFileTreeViewBuilder
{
    private readonly IDirectoryInfoFactory _directoryInfoFactory;
    private readonly IRootPathCollector _rootPathCollector;
    private readonly ILogger _logger;

    public BackupFileTreeViewBuilder(IDirectoryInfoFactory directoryInfoFactory, IRootPathCollector rootPathCollector, ILogger logger)
    {
        _directoryInfoFactory = directoryInfoFactory;
        _rootPathCollector = rootPathCollector;
        _logger = logger;
    }

    public List<BackupTreeNode> BuildTrees(IReadOnlyCollection<string> rootPaths, IReadOnlyCollection<string> filePaths)
    {
        // This root node is only a container and is never sent; the caller receives its children,
        // one entry per drive root that could be read.
        var root = new BackupTreeNode { Children = [] };
        // Saved paths whose directories are missing are filtered out first, so a deleted folder no
        // longer influences any check state. Both lists are checked as directory paths.
        var existingBackupSettingsRootPaths = ReadLocallyExistingPathsFromBackupJson(rootPaths);
        var existingBackupSettingsFilesPaths = ReadLocallyExistingPathsFromBackupJson(filePaths);
        foreach (string driveRootPath in _rootPathCollector.GetDriveRootPaths())
        {
            IDirectoryInfo directory = _directoryInfoFactory.NewDirectoryInfo(driveRootPath);
            HandleChildDirectory(root, directory, existingBackupSettingsRootPaths, existingBackupSettingsFilesPaths);
        }

        return root.Children;
    }

    /// <summary>
    /// The tree for a backup that is not configured yet: every drive root, unchecked.
    /// </summary>
    public List<BackupTreeNode> BuildRootTrees()
    {
        return BuildTrees([], []);
    }

    /// <summary>
    /// Expands one folder on demand. The result is a files node for the folder itself, followed by
    /// one folder node per non-hidden subdirectory, all given the caller's checkState so the
    /// parent's state carries down. A subdirectory whose node creation throws is logged and
    /// omitted.
    /// </summary>
    public List<BackupTreeNode> LoadNodesForPath(string path, string checkState)
    {
        IDirectoryInfo nodeDirectory = _directoryInfoFactory.NewDirectoryInfo(path);
        var children = new List<BackupTreeNode> { CreateBackupFilesNode(nodeDirectory, checkState) };
        IEnumerable<IDirectoryInfo> nonHiddenChildDirectories = EnumerateNonHiddenChildDirectories(nodeDirectory);
        foreach (IDirectoryInfo childDirectory in nonHiddenChildDirectories)
        {
            try
            {
                children.Add(CreateBackupFolderNode(childDirectory, checkState));
            }
            catch (Exception ex)
            {
                _logger.Debug($"Exception during Directory iteration in {nameof(LoadNodesForPath)}", ex);
            }
        }
        return children;
    }

    private static IEnumerable<IDirectoryInfo> EnumerateNonHiddenChildDirectories(IDirectoryInfo nodeDirectory)
    {
        return nodeDirectory.EnumerateDirectories().Where(m => !m.Attributes.HasFlag(FileAttributes.Hidden));
    }

    /// <summary>
    /// The result is not used. Any exception that the enumeration call throws reaches the callers,
    /// which log it and skip the directory before a node is added for it.
    /// </summary>
    private static void GuardPathTooLongChildren(IDirectoryInfo directory)
    {
        directory.EnumerateDirectories();
    }

    /// <summary>
    /// The branch order matters. An exact saved root path is checked and not expanded. An ancestor
    /// of a root path or of a file path becomes mixed and is expanded. An exact saved file path
    /// becomes a mixed folder whose files node is checked. Anything else is an unchecked leaf.
    /// Example with root path C:\Data\Photos: C:\ and C:\Data are mixed, C:\Data\Photos is checked,
    /// and C:\Other is unchecked.
    /// </summary>
    private void HandleChildDirectory(
        BackupTreeNode parentNode,
        IDirectoryInfo childDirectory,
        List<string> existingBackupSettingsRootPaths,
        List<string> existingBackupSettingsFilesPaths)
    {
        try
        {
            if (IsLastNodeOfBackupRootPath(childDirectory, existingBackupSettingsRootPaths))
            {
                // No recursion here, because a checked root path covers everything below it.
                parentNode.Children!.Add(CreateBackupFolderNode(childDirectory, BackupTreeCheckState.Checked));
            }
            else if (IsPartOfBackupRootPath(childDirectory, existingBackupSettingsRootPaths))
            {
                BackupTreeNode childNode = CreateBackupFolderNode(childDirectory, BackupTreeCheckState.Mixed);
                // The folder's own files node is checked only when this directory is also exactly
                // a saved file path.
                string selectedState = GetCheckStateOfFileNode(childDirectory, existingBackupSettingsFilesPaths);
                childNode.Children.Add(CreateBackupFilesNode(childDirectory, selectedState));
                HandleChildDirectories(childDirectory, childNode, existingBackupSettingsRootPaths, existingBackupSettingsFilesPaths);
                // The node is attached only after its subtree is built. If enumerating the
                // children throws, the catch below runs and this directory is missing from the
                // tree entirely.
                parentNode.Children.Add(childNode);
            }
            else if (IsPartOfBackupFilePath(childDirectory, existingBackupSettingsFilesPaths))
            {
                BackupTreeNode childNode = CreateBackupFolderNode(childDirectory, BackupTreeCheckState.Mixed);
                childNode.Children!.Add(CreateBackupFilesNode(childDirectory, GetCheckStateOfFileNode(childDirectory, existingBackupSettingsFilesPaths)));
                HandleChildDirectories(childDirectory, childNode, existingBackupSettingsRootPaths, existingBackupSettingsFilesPaths);
                parentNode.Children.Add(childNode);
            }
            else if (IsLastNodeOfBackupFilePath(childDirectory, existingBackupSettingsFilesPaths))
            {
                BackupTreeNode childNode = CreateBackupFolderNode(childDirectory, BackupTreeCheckState.Mixed);
                childNode.Children!.Add(CreateBackupFilesNode(childDirectory, BackupTreeCheckState.Checked));
                HandleChildDirectories(childDirectory, childNode, existingBackupSettingsRootPaths, existingBackupSettingsFilesPaths);
                parentNode.Children.Add(childNode);
            }
            else
            {
                // This leaf has an empty Children list, so the UI can later fill it through
                // LoadNodesForPath.
                parentNode.Children!.Add(CreateBackupFolderNode(childDirectory, BackupTreeCheckState.Unchecked));
            }
        }
        catch (Exception e)
        {
            _logger.Debug("Exception while adding TreeNode", e);
        }
    }

    private string GetCheckStateOfFileNode(IDirectoryInfo childDirectory, List<string> existingBackupSettingsFilesPaths)
    {
        return IsLastNodeOfBackupFilePath(childDirectory, existingBackupSettingsFilesPaths) ? BackupTreeCheckState.Checked : BackupTreeCheckState.Unchecked;
    }

    private void HandleChildDirectories(
        IDirectoryInfo directory,
        BackupTreeNode parentNode,
        List<string> existingBackupSettingsRootPaths,
        List<string> existingBackupSettingsFilesPaths)
    {
        foreach (IDirectoryInfo childDirectory in directory.EnumerateDirectories())
        {
            HandleChildDirectory(parentNode, childDirectory, existingBackupSettingsRootPaths, existingBackupSettingsFilesPaths);
        }
    }

    /// <summary>
    /// Trimming and then appending one separator keeps C:\Data from matching C:\Database\x, and
    /// lets a drive root such as C:\ act as the prefix C:\. The comparison is case-sensitive.
    /// </summary>
    private bool IsPartOfBackupFilePath(IDirectoryInfo childDirectory, List<string> existingBackupSettingsFilesPaths)
    {
        return existingBackupSettingsFilesPaths.Any(p =>
            p.StartsWith($"{childDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}"));
    }

    private bool IsLastNodeOfBackupRootPath(IDirectoryInfo childDirectory, List<string> existingBackupSettingsRootPaths)
    {
        // An exact, case-sensitive match, so a saved "C:\Data\" with a trailing separator does not
        // equal a FullName of "C:\Data".
        return existingBackupSettingsRootPaths.Any(p => p.Equals(childDirectory.FullName));
    }

    private bool IsLastNodeOfBackupFilePath(IDirectoryInfo childDirectory, List<string> existingBackupSettingsFilesPaths)
    {
        return existingBackupSettingsFilesPaths.Any(p => p.Equals(childDirectory.FullName));
    }

    private bool IsPartOfBackupRootPath(IDirectoryInfo childDirectory, List<string> existingBackupSettingsRootPaths)
    {
        return existingBackupSettingsRootPaths.Any(p =>
            p.StartsWith($"{childDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}"));
    }

    private BackupTreeNode CreateBackupFilesNode(IDirectoryInfo directory, string selectedState)
    {
        return new BackupTreeNode
        {
            IsFolder = false,
            Name = directory.Name,
            Path = directory.FullName,
            CheckState = selectedState,
        };
    }

    private BackupTreeNode CreateBackupFolderNode(IDirectoryInfo directory, string selectedState)
    {
        GuardPathTooLongChildren(directory);
        return new BackupTreeNode
        {
            IsFolder = true,
            Name = directory.Name,
            Path = directory.FullName,
            Children = [],
            CheckState = selectedState,
        };
    }

    /// <summary>
    /// Existence is checked through the factory, so only paths that exist on this machine take part
    /// in building the tree.
    /// </summary>
    private List<string> ReadLocallyExistingPathsFromBackupJson(IReadOnlyCollection<string> backupPathCollection)
    {
        return backupPathCollection.Where(p => _directoryInfoFactory.NewDirectoryInfo(p).Exists).ToList();
    }
}
