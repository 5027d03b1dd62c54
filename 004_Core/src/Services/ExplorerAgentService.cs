/*
 * Opens a path through the Windows shell and lists the folders shown in open Explorer windows that
 * lie under a given home folder. Launching goes through the injected process factory. Window
 * enumeration goes through the SHDocVw ShellWindows COM collection. The class keeps no state
 * besides the factory.
 */
using System;
using System.Collections.Generic;
using Common.Adapter;

namespace Core.Services
{
    public class ExplorerAgentService : IExplorerAgentService
    {
        private readonly IProcessFactory _processFactory;

        public ExplorerAgentService(IProcessFactory processFactory)
        {
            _processFactory = processFactory;
        }

        /// <summary>
        /// A null, empty or whitespace path returns without launching anything. Any exception from
        /// building or starting the process is swallowed, so callers get no signal of failure.
        /// </summary>
        public void Start(string path = null)
        {
            try
            {
                if(string.IsNullOrWhiteSpace(path))
                {
                    return;
                }

                // UseShellExecute lets the shell choose the handler for the path, so a folder
                // opens in Explorer and a file opens in its associated application.
                var processStartInfo = new System.Diagnostics.ProcessStartInfo {FileName = path, UseShellExecute = true};

                _processFactory.Start(processStartInfo);
            }
            catch
            {
                // ignored
            }
        }

        public IList<string> GetFileSystemPathsToUpdate(string localHomePath)
        {
            var pathsToUpdate = new List<string>();
            var shellWindows = new SHDocVw.ShellWindows();

            foreach (SHDocVw.InternetExplorer window in shellWindows)
            {
                bool isValidExplorerWindow = !string.IsNullOrWhiteSpace(window.LocationURL);
                if (!isValidExplorerWindow) continue;
                var fileName = System.IO.Path.GetFileNameWithoutExtension(window.FullName);
                if (fileName == null || !fileName.ToLower().Equals("explorer")) continue;
                var filePath = new Uri(window.LocationURL).LocalPath;
                bool isFileURLOnHomeFolder = filePath.StartsWith(localHomePath);
                if (!isFileURLOnHomeFolder) continue;
                pathsToUpdate.Add(filePath);
            }

            return pathsToUpdate;
        }
    }
}
