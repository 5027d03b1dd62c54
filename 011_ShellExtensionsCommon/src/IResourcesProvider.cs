/*
 * Supplies the texts, images and overlay icons that the menu and overlay handlers display, plus
 * the service address in PipeName.
 */
using System.Drawing;

namespace ShellExtensions.Common
{
    public interface IResourcesProvider
    {
        /// <summary>
        /// AppRequest uses this as the endpoint address for every WcfClient, so it must parse as an
        /// absolute URI reachable over basic HTTP.
        /// </summary>
        string PipeName { get; }
        string ContextMenu_CopyToSyncFolder { get; }
        string ContextMenu_ShareFolder { get; }
        string ContextMenu_ShareFile { get; }

        string ContextMenu_OpenSettings { get; }

        Image Context_menu_icon { get; }

        Image Multifodler_icon { get; }
        Icon Icon_check { get; }
        Icon Icon_check_crypt { get; }
        Icon Error { get; }
        Icon Error_crypt { get; }
        Icon Sync { get; }
        Icon Sync_crypt { get; }

        string Share_extensions_Share_Copy_Link { get; }

        string Share_extensions_Share_Send_email { get; }

        string Share_extensions_Share_Open_in_web { get; }

        string Share_extensions_Share_Edit { get; }

        string Share_extensions_Share_Remove { get; }

        string ContextMenu_CreateCryptContainer { get; }

        // multifolder
        string Multifolder_Remove { get; }
        string Multifolder_Add { get; }
        /// <summary>
        /// Both the name and the visible text of the top-level menu item that holds all entries.
        /// </summary>
        string WlpName { get; }
    }
}
