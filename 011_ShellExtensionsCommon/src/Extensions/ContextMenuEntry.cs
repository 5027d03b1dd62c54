/*
 * Decides whether the shell's context menu gets an entry, and builds that entry from flags
 * returned by the sync host. CanShowMenu and CreateMenu each ask the host afresh through
 * RequestShellMenuConfig, which maps the returned flag array onto ShellMenuConfig by position.
 * CreateMenu turns the set flags into submenu groups under one top-level item. Each clicked entry
 * sends its path back to the host through IAppRequest.
 */
using ShellExtensions.Common.Adapter;
using ShellExtensions.Common.Services;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ShellExtensions.Common.Extensions
{
    public class ContextMenuEntry : IContextMenuEntry
    {
        private readonly IResourcesProvider _resources;
        private readonly IAppRequest _appRequest;
        private readonly IDirectoryWrapper _directory;

        public ContextMenuEntry(IResourcesProvider resources,IAppRequest appRequest,IDirectoryWrapper directory)
        {
            _resources = resources;
            _appRequest = appRequest;
            _directory = directory;
        }


        /// <summary>
        /// Any exception while asking the host yields false, so no entry appears. A stopped sync
        /// process also ends here as false, because WcfClient then returns seven false flags.
        /// </summary>
        public bool CanShowMenu(string[] selectedPaths, string folderPath)
        {
            try
            {
                return RequestShellMenuConfig(selectedPaths, folderPath).ShowContextMenu;
            }
            catch
            {
                // ignored
            }

            return false;
        }

        public ContextMenuStrip CreateMenu(string[] selectedItemPaths, string folderPath)
        {
            var contextMenu = new ContextMenuStrip();

            // Asks the host again instead of reusing the CanShowMenu answer. Exceptions from this
            // request reach the caller.
            var config = RequestShellMenuConfig(selectedItemPaths,folderPath);
            var builder = new ToolStripBuilder();
            // Initialize must come first, because it replaces the parent item and would drop any
            // entries added before it.
            builder.Initialize(_resources.WlpName, _resources.Context_menu_icon);

            // Only the first selected path is given to every path-based entry; with no selection
            // it is the empty string. Example: selecting a and b sends a to each action.
            var selectedPath = selectedItemPaths.FirstOrDefault() ?? String.Empty;

            if (config.ShowCreateContainer)
            {
                builder.AddToMenu(_resources.ContextMenu_CreateCryptContainer, folderPath,
                        _appRequest.CreateCryptContainer)
                    .AddSeparator();
            }

            if (config.ShowCreateShare)
            {
                // An empty path or a file path fails the directory check and gets the share-file
                // label.
                var selectedMenuEntryName = _directory.Exist(selectedPath)
                    ? _resources.ContextMenu_ShareFolder
                    : _resources.ContextMenu_ShareFile;
                builder.AddToMenu(selectedMenuEntryName, selectedPath,
                        _appRequest.OpenCreateShare)
                    .AddSeparator();
            }

            if (config.ShowRemoveMultifolder)
            {
                builder.AddToMenu(_resources.Multifolder_Remove,_resources.Multifodler_icon, selectedPath,
                    _appRequest.RemoveMultifolder);
                builder.AddSeparator();
            }

            if (config.ShowEditShare)
            {
                // The five share actions form one group, all acting on the same selected path and
                // closed by one separator.
                builder.AddToMenu(_resources.Share_extensions_Share_Edit, selectedPath,
                        _appRequest.OpenEditShare)
                    .AddToMenu(_resources.Share_extensions_Share_Remove, selectedPath,
                        _appRequest.RemoveShare)
                    .AddToMenu(_resources.Share_extensions_Share_Copy_Link, selectedPath,
                        _appRequest.CopyShareLinkToClipboard)
                    .AddToMenu(_resources.Share_extensions_Share_Send_email, selectedPath,
                        _appRequest.SendShareLinkViaEmail)
                    .AddToMenu(_resources.Share_extensions_Share_Open_in_web, selectedPath,
                        _appRequest.OpenShareInWebBrowser)
                    .AddSeparator();
            }

            if (config.ShowCopyItem)
            {
                builder.AddToMenu(_resources.ContextMenu_CopyToSyncFolder, selectedPath,
                        _appRequest.CopyToSyncFolder)
                    .AddSeparator();
            }

            if (config.ShowAddMultifolder)
            {
                builder.AddToMenu(_resources.Multifolder_Add, selectedPath, _appRequest.AddMultifolder)
                    .AddSeparator();
            }

            // Settings is added whatever the flags say, always last and without a path, so a built
            // menu always has this entry.
            builder.AddToMenu(_resources.ContextMenu_OpenSettings, _appRequest.OpenSettings);
         
            contextMenu.Items.Add(builder.Build());
            return contextMenu;
        }

        /// <summary>
        /// The position in the host's array fixes each flag's meaning: 0 shows the menu at all, 1
        /// create container, 2 create share, 3 edit share, 4 copy, 5 add multifolder, 6 remove
        /// multifolder. Example: {true, false, true, false, false, false, false} gives a share
        /// entry plus settings. The array needs at least seven elements.
        /// </summary>
        private ShellMenuConfig RequestShellMenuConfig(string[] selectedPaths, string folderPath)
        {
            var response = _appRequest.CanShowMenu(selectedPaths, folderPath);
            return new ShellMenuConfig()
            {
                ShowContextMenu = response[0],
                ShowCreateContainer = response[1],
                ShowCreateShare = response[2],
                ShowEditShare = response[3],
                ShowCopyItem = response[4],
                ShowAddMultifolder = response[5],
                ShowRemoveMultifolder = response[6]
            };
        }
    }

    /// <summary>
    /// Holds the seven host flags. ShowContextMenu gates the whole entry; the others gate single
    /// groups in CreateMenu.
    /// </summary>
    public class ShellMenuConfig
    {
        public bool ShowContextMenu { get; set; }
        public bool ShowCreateContainer { get; set; }
        public bool ShowCreateShare { get; set; }
        public bool ShowEditShare { get; set; }
        public bool ShowCopyItem { get; set; }
        public bool ShowAddMultifolder { get; set; }
        public bool ShowRemoveMultifolder { get; set; }
    }
}
