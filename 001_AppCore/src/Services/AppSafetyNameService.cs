/*
 * Folder-name adjustment on top of the base safety-name logic; the local-member check always
 * reports no match, so only the base class's own checks shape the name.
 */
using Common.Logging;

using Core.Services;



namespace App.Core.Services
{
    public class AppSafetyNameService : BaseSafetyNameService, IAppSafetyNameService
    {
        public AppSafetyNameService(ILogger logger, ISafeIoService safeIoService)
            : base(logger, safeIoService)
        {
        }

        protected override bool HasExistingLocalMember(string name, long parentId)
        {
            return false;
        }

        public string GetSafetyFolderPath(string folderName, string parentPath)
        {
            // -1 fills the base method's parent id, which HasExistingLocalMember here ignores.
            var safeFolderName = base.GetSafetyFolderPath(folderName, -1, parentPath);

            return safeFolderName;
        }
    }
}
