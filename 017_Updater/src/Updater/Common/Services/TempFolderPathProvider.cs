/*
 * Places the temp folder in a tmp subfolder beside the running process's main module; for example,
 * a module at app\Updater.exe gives app\tmp. The folder is only named here, not created.
 */
using System.IO;
using Updater.Common.Adapter;

namespace Updater.Common.Services
{
    public class TempFolderPathProvider : ITempFolderPathProvider
    {
        private readonly IProcessFactory _processFactory;
        private const string TempFolderName = "tmp";

        public TempFolderPathProvider(IProcessFactory processFactory)
        {
            _processFactory = processFactory;
        }

        public string GetTempFolderPath()
        {
            IProcess currentProcess = _processFactory.GetCurrentProcess();

            return Path.Combine(Directory.GetParent(currentProcess.MainModuleFileName()).FullName, TempFolderName);
        }
    }
}
