using System.Collections.Generic;

namespace Common.Services.SystemPathBuilder
{
    /// <summary>
    /// Builds per-app paths: one local application folder or all of them, the Program Files install
    /// folder, and the Program Files root.
    /// </summary>
    public interface ISystemPathBuilder
    {
        string GetLocalApplicationFolder(string appName);
        IEnumerable<string> GetAllLocalApplicationFolders(string appName);
        string ProgramFilesInstallationFolderPath(string appName);
        string ProgramFilesPath();
    }
}
