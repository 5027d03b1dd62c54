/*
 * Answers the shell's questions about which overlay icons and context-menu entries to show for
 * paths. Icon queries are forwarded to the sync process, but each returns false without asking it
 * while the session is in a pre-sync state. Menu queries combine a crypt feature flag, the sync
 * process, the multifolder context and the shell extensions service into one bool array built from
 * ShellMenuConfig.
 */
using App.Core.HubCommunication;

using Common.Crypt;
using Common.IoC;
using Common.Enumerations;

using Core.MultifolderInterfaces;

using System.Linq;
using WCFClient;
using Hub.Common.MessageData;

namespace App.Core.Services
{
    public class ShellDisplayController : IShellDisplayController
    {
        private global::App.Core.IPC.IAppToSyncCommunicator appToSyncCommunicator;
        private ICryptFeatureFlag cryptFeatureFlag;
        private IAppToUiCommunicator appToUiCommunicator;
        private IMultifolderFeatureContext multifolderFeatureContext;
        private IShellExtensionsService shellExtensionsService;

        public ShellDisplayController(
            global::App.Core.IPC.IAppToSyncCommunicator appToSyncCommunicator,
            ICryptFeatureFlag cryptFeatureFlag,
            IAppToUiCommunicator appToUiCommunicator,
            IMultifolderFeatureContext multifolderFeatureContext,
            IShellExtensionsService shellExtensionsService)
        {
            this.appToSyncCommunicator = appToSyncCommunicator;
            this.cryptFeatureFlag = cryptFeatureFlag;
            this.appToUiCommunicator = appToUiCommunicator;
            this.multifolderFeatureContext = multifolderFeatureContext;
            this.shellExtensionsService = shellExtensionsService;
        }

        /// <summary>
        /// Every icon query below goes through GuardPreSync, so the session state is read before
        /// each call reaches the sync process.
        /// </summary>
        public bool CanShowToSyncIcon(string path) => GuardPreSync(() => appToSyncCommunicator.CanShowToSyncIcon(path));

        public bool CanShowToSyncIconForCrypt(string path) => GuardPreSync(() => appToSyncCommunicator.CanShowToSyncIconForCrypt(path));

        public bool CanShowInSyncIcon(string path) => GuardPreSync(() => appToSyncCommunicator.CanShowInSyncIcon(path));

        public bool CanShowInSyncIconForCrypt(string path) => GuardPreSync(() => appToSyncCommunicator.CanShowInSyncIconForCrypt(path));

        public bool CanShowFailedIcon(string path) => GuardPreSync(() => appToSyncCommunicator.CanShowFailedIcon(path));

        public bool CanShowFailedIconForCrypt(string path) => GuardPreSync(() => appToSyncCommunicator.CanShowFailedIconForCrypt(path));

        /// <summary>
        /// The menu path is not guarded by the pre-sync check, so the sync process and services are
        /// queried in any session state.
        /// </summary>
        public bool[] CanShowMenu(string[] selectedPaths, string folderPath)
        {
            // An empty selection gives null here, so it takes the same branch as several selected
            // items.
            var selectedPath = selectedPaths.FirstOrDefault();

            // Without exactly one non-null selection only the settings entry and the container
            // entry for the current folder can show; every item-specific entry is false.
            if (selectedPaths.Length != 1 || selectedPath == null)
            {
                return new ShellMenuConfig
                {
                    ShowContextMenu = CanOpenSettings(),
                    ShowCreateContainer = CanCreateCryptContainer(folderPath),
                    ShowCreateShare = false,
                    ShowEditShare = false,
                    ShowCopyItem = false,
                    ShowAddMultifolder = false,
                    ShowRemoveMultifolder = false,
                }.ToArray();
            }

            // With one item, entries are evaluated in the listed order, and each may call out to
            // another service or process.
            return new ShellMenuConfig
            {
                ShowContextMenu = CanOpenSettings(),
                ShowCreateContainer = CanCreateCryptContainer(folderPath),
                ShowCreateShare = shellExtensionsService.CanCreateShare(selectedPath),
                ShowEditShare = CanEditShareAndNoCrypt(selectedPath),
                ShowCopyItem = shellExtensionsService.CanShowCopyMenu(selectedPath),
                ShowAddMultifolder = CanAddMultifolder(selectedPath),
                ShowRemoveMultifolder = CanRemoveMultifolder(selectedPath),
            }.ToArray();
        }

        private bool GuardPreSync(System.Func<bool> func)
        {
            // The delegate is not invoked at all during pre-sync, so the sync process sees no
            // request then.
            if (IsPreSyncRunning())
            {
                return false;
            }

            return func.Invoke();
        }

        private bool CanOpenSettings() => true;

        /// <summary>
        /// The &amp;&amp; short-circuits, so the sync process is asked only when the crypt feature
        /// flag is on.
        /// </summary>
        private bool CanCreateCryptContainer(string folderPath) => cryptFeatureFlag.IsEnabled && appToSyncCommunicator.CanCreateCryptContainer(folderPath);

        private bool CanEditShareAndNoCrypt(string selectedPath)
        {
            // Each single-item menu evaluation also sends the selected path to the UI as share
            // data before the edit check is answered.
            appToUiCommunicator.NudgeShares(new ShareData { Path = selectedPath });
            return shellExtensionsService.CanEditShare(selectedPath);
        }

        private bool CanAddMultifolder(string selectedPath) => multifolderFeatureContext.CanAddMultifolder(selectedPath);

        private bool CanRemoveMultifolder(string selectedPath) => multifolderFeatureContext.CanRemoveMultifolder(selectedPath);

        /// <summary>
        /// Preparing, Offline and LogoutDelayed all count as pre-sync. The session state is
        /// resolved fresh on each call.
        /// </summary>
        private static bool IsPreSyncRunning()
        {
            var state = IoCContainer.Resolve<ISessionState>();
            return state.CurrentSessionStateValue == SessionStateValue.Preparing ||
                state.CurrentSessionStateValue == SessionStateValue.Offline ||
                state.CurrentSessionStateValue == SessionStateValue.LogoutDelayed;
        }
    }
}
