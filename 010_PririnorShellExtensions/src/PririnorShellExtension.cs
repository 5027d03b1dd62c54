/*
 * Plugs product-specific wiring into a shared shell-extension library, exposing one COM-visible
 * context menu handler and six COM-visible overlay handlers to Explorer. Every callback builds a
 * new PririnorExtensionsFactory, which wraps an ExtensionFactory built with a ResourcesProvider
 * for strings, icons and endpoint names and with a PririnorSyncProcess. The handler asks that
 * factory for the matching extension object, passes it the path or selection, and returns its
 * answer unchanged. No state is kept between callbacks, because each call rebuilds the whole chain
 * from scratch.
 */
using ShellExtensions.Common.Extensions;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ShellExtensions.Common;
using ShellExtensions.Common.Services;
using SharpShell.Attributes;
using SharpShell.SharpContextMenu;
using SharpShell.SharpIconOverlayHandler;

namespace Pririnor.ShellExtensions
{
    /// <summary>
    /// Registered for files, folders and folder backgrounds, so a call may carry a list of selected
    /// paths, or only FolderPath when the user clicks empty space in a folder; both are passed on
    /// so the entry can tell these cases apart.
    /// </summary>
    [ComVisible(true)]
    [COMServerAssociation(AssociationType.Directory)]
    [COMServerAssociation(AssociationType.AllFiles)]
    [COMServerAssociation(AssociationType.DirectoryBackground)]
    [DisplayName("Pririnor ContextMenu Handler")]
    public class PririnorContextMenu : SharpContextMenu
    {
        /// <summary>
        /// Decides whether the menu appears by delegating to the shared context menu entry; this
        /// class adds no filtering of its own.
        /// </summary>
        protected override bool CanShowMenu()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            // ToArray turns SharpShell's selected-path sequence into the array the entry expects;
            // a background click yields an empty array.
            return pririnorExtensionsFactory.ContextMenuEntry().CanShowMenu(SelectedItemPaths.ToArray(), FolderPath);
        }

        protected override ContextMenuStrip CreateMenu()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            // A second factory and entry are created here, so the menu is built by a different
            // instance from the one that answered CanShowMenu; any state that must carry across
            // both calls has to live outside these objects.
            return pririnorExtensionsFactory.ContextMenuEntry().CreateMenu(SelectedItemPaths.ToArray(), FolderPath);

        }
    }

    /// <summary>
    /// Implements IExtensionFactory purely by delegation, adding only the fixed constructor wiring,
    /// so callers get the shared behaviour configured with this product's resources and process.
    /// </summary>
    public class PririnorExtensionsFactory : IExtensionFactory
    {
        private readonly IExtensionFactory _extensionFactory;
        public PririnorExtensionsFactory()
        {
            // This is the single point where product-specific parts enter the shared
            // ExtensionFactory; changing the resources or the sync process here changes every
            // handler below.
            _extensionFactory = new ExtensionFactory(new ResourcesProvider(), new PririnorSyncProcess());
        }

        /// <summary>
        /// Each Create method forwards to the wrapped factory and returns its result as is; whether
        /// a new object is made per call is decided by ExtensionFactory.
        /// </summary>
        public IOverlayIconCheckExtension CreateOverlayIconCheckExtension()
        {
            return _extensionFactory.CreateOverlayIconCheckExtension();
        }

        public IOverlayIconCheckCryptExtension CreateOverlayIconCheckCryptExtension()
        {
            return _extensionFactory.CreateOverlayIconCheckCryptExtension();
        }

        public IOverlayIconErrorExtension CreateOverlayIconErrorExtension()
        {
            return _extensionFactory.CreateOverlayIconErrorExtension();
        }

        public IOverlayIconErrorCryptExtension CreateOverlayIconErrorCryptExtension()
        {
            return _extensionFactory.CreateOverlayIconErrorCryptExtension();
        }

        public IOverlayIconSyncExtension CreateOverlayIconSyncExtension()
        {
            return _extensionFactory.CreateOverlayIconSyncExtension();
        }

        public IOverlayIconSyncCryptExtension CreateOverlayIconSyncCryptExtension()
        {
            return _extensionFactory.CreateOverlayIconSyncCryptExtension();
        }

        /// <summary>
        /// Used by PririnorContextMenu for both showing and building the menu.
        /// </summary>
        public IContextMenuEntry ContextMenuEntry()
        {
            return _extensionFactory.ContextMenuEntry();
        }
    }

    /// <summary>
    /// Supplies the shared SyncProcess base with this product's process name; what the base does
    /// with the name is defined there.
    /// </summary>
    public class PririnorSyncProcess : SyncProcess
    {
        /// <summary>
        /// Kept static because it is read in the base(...) constructor call, where instance members
        /// are not yet usable.
        /// </summary>
        private static string ProcessName => "Pririnor.Sync";
        public PririnorSyncProcess() : base(ProcessName) { }
    }

    /// <summary>
    /// Overlay handler for the check-crypt state, and a template for the five handlers below: every
    /// member builds a factory and forwards to the one extension type that matches the class.
    /// </summary>
    [ComVisible(true)]
    [DisplayName("Pririnor OverlayIconCheckCrypt Handler")]
    public class PririnorOverlayIconCheckCrypt : SharpIconOverlayHandler
    {
        /// <summary>
        /// The attributes argument is ignored, so the overlay decision rests on the path alone.
        /// </summary>
        protected override bool CanShowOverlay(string path, SharpShell.Interop.FILE_ATTRIBUTE attributes)
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconCheckCryptExtension().CanShowOverlay(path);
        }

        protected override Icon GetOverlayIcon()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconCheckCryptExtension().GetOverlayIcon();
        }

        /// <summary>
        /// The shell uses this value to choose among overlays that all claim the same item; in the
        /// shell's convention, 0 is the highest priority and 100 the lowest.
        /// </summary>
        protected override int GetPriority()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconCheckCryptExtension().GetPriority();
        }
    }

    /// <summary>
    /// Same forwarding pattern as the check-crypt handler, bound to the error-crypt extension.
    /// </summary>
    [ComVisible(true)]
    [DisplayName("Pririnor OverlayIconErrorCrypt Handler")]
    public class PririnorOverlayIconErrorCrypt : SharpIconOverlayHandler
    {
        protected override bool CanShowOverlay(string path, SharpShell.Interop.FILE_ATTRIBUTE attributes)
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconErrorCryptExtension().CanShowOverlay(path);
        }

        protected override Icon GetOverlayIcon()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconErrorCryptExtension().GetOverlayIcon();
        }

        protected override int GetPriority()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconErrorCryptExtension().GetPriority();
        }
    }

    /// <summary>
    /// Same forwarding pattern, bound to the sync-crypt extension.
    /// </summary>
    [ComVisible(true)]
    [DisplayName("Pririnor OverlayIconSyncCrypt Handler")]
    public class PririnorOverlayIconSyncCrypt : SharpIconOverlayHandler
    {
        protected override bool CanShowOverlay(string path, SharpShell.Interop.FILE_ATTRIBUTE attributes)
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconSyncCryptExtension().CanShowOverlay(path);
        }

        protected override Icon GetOverlayIcon()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconSyncCryptExtension().GetOverlayIcon();
        }

        protected override int GetPriority()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconSyncCryptExtension().GetPriority();
        }
    }

    /// <summary>
    /// Maps IResourcesProvider onto the compiled resources of this assembly; every property reads
    /// Resources on each access and nothing is cached here.
    /// </summary>
    public class ResourcesProvider : global::ShellExtensions.Common.IResourcesProvider
    {
        /// <summary>
        /// Hard-coded rather than taken from resources, so it is neither localized nor
        /// configurable; code that opens this endpoint reads it through IResourcesProvider.
        /// </summary>
        public string PipeName => "http://localhost:49151/ShellExtPririnorWCFPipe";
        public string ContextMenu_CopyToSyncFolder => Pririnor.ShellExtensions.Properties.Resources.ContextMenu_CopyToSyncFolder;

        public string ContextMenu_ShareFolder => Pririnor.ShellExtensions.Properties.Resources.ContextMenu_ShareFolder;

        public string ContextMenu_ShareFile => Pririnor.ShellExtensions.Properties.Resources.ContextMenu_ShareFile;

        public string ContextMenu_OpenSettings => Pririnor.ShellExtensions.Properties.Resources.ContextMenu_OpenSettings;

        /// <summary>
        /// The menu images are Image values and the overlay images are Icon values, matching what
        /// the context menu and the overlay handlers each consume.
        /// </summary>
        public Image Context_menu_icon => Pririnor.ShellExtensions.Properties.Resources.context_menu_icon;
        public Image Multifodler_icon => Pririnor.ShellExtensions.Properties.Resources.context_menu_icon;
        public Icon Icon_check => Pririnor.ShellExtensions.Properties.Resources.icon_check;

        public Icon Icon_check_crypt => Pririnor.ShellExtensions.Properties.Resources.icon_check_crypt;

        public Icon Error => Pririnor.ShellExtensions.Properties.Resources.error;

        public Icon Error_crypt => Pririnor.ShellExtensions.Properties.Resources.error_crypt;

        public Icon Sync => Pririnor.ShellExtensions.Properties.Resources.sync;

        public Icon Sync_crypt => Pririnor.ShellExtensions.Properties.Resources.sync_crypt;

        public string Share_extensions_Share_Copy_Link => Pririnor.ShellExtensions.Properties.Resources.Share_extensions_Share_Copy_Link;

        public string Share_extensions_Share_Send_email => Pririnor.ShellExtensions.Properties.Resources.Share_extensions_Share_Send_email;

        public string Share_extensions_Share_Open_in_web => Pririnor.ShellExtensions.Properties.Resources.Share_extensions_Share_Open_in_web;

        public string Share_extensions_Share_Edit => Pririnor.ShellExtensions.Properties.Resources.Share_extensions_Share_Edit;

        public string Share_extensions_Share_Remove => Pririnor.ShellExtensions.Properties.Resources.Share_extensions_Share_Remove;

        public string ContextMenu_CreateCryptContainer => Pririnor.ShellExtensions.Properties.Resources.ContextMenu_CreateCryptContainer;

        public string Multifolder_Remove => Pririnor.ShellExtensions.Properties.Resources.Multifolder_Remove;

        public string Multifolder_Add => Pririnor.ShellExtensions.Properties.Resources.Multifolder_Add;

        /// <summary>
        /// Also hard-coded, so unlike the menu texts above it stays the same in every language.
        /// </summary>
        public string WlpName => "PRIRINOR FenbeNix";
    }

    /// <summary>
    /// Same forwarding pattern, bound to the plain sync extension.
    /// </summary>
    [ComVisible(true)]
    [DisplayName("Pririnor OverlayIconSync Handler")]
    public class PririnorOverlayIconSync : SharpIconOverlayHandler
    {
        protected override bool CanShowOverlay(string path, SharpShell.Interop.FILE_ATTRIBUTE attributes)
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconSyncExtension().CanShowOverlay(path);
        }

        protected override System.Drawing.Icon GetOverlayIcon()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconSyncExtension().GetOverlayIcon();
        }

        protected override int GetPriority()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconSyncExtension().GetPriority();
        }
    }

    /// <summary>
    /// Same forwarding pattern, bound to the plain error extension.
    /// </summary>
    [ComVisible(true)]
    [DisplayName("Pririnor OverlayIconError Handler")]
    public class PririnorOverlayIconError : SharpIconOverlayHandler
    {
        protected override bool CanShowOverlay(string path, SharpShell.Interop.FILE_ATTRIBUTE attributes)
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconErrorExtension().CanShowOverlay(path);
        }

        protected override System.Drawing.Icon GetOverlayIcon()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconErrorExtension().GetOverlayIcon();

        }

        protected override int GetPriority()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconErrorExtension().GetPriority();

        }
    }

    /// <summary>
    /// Same forwarding pattern, bound to the plain check extension.
    /// </summary>
    [ComVisible(true)]
    [DisplayName("Pririnor OverlayIconCheck Handler")]
    public class PririnorOverlayIconCheck : SharpIconOverlayHandler
    {
        protected override bool CanShowOverlay(string path, SharpShell.Interop.FILE_ATTRIBUTE attributes)
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconCheckExtension().CanShowOverlay(path);
        }

        protected override System.Drawing.Icon GetOverlayIcon()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconCheckExtension().GetOverlayIcon();

        }

        protected override int GetPriority()
        {
            var pririnorExtensionsFactory = new PririnorExtensionsFactory();

            return pririnorExtensionsFactory.CreateOverlayIconCheckExtension().GetPriority();

        }
    }
}
