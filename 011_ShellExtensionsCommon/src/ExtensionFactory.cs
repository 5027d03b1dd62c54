/*
 * Builds the overlay-icon handlers and the context-menu handler from one resources provider and
 * one sync-process check. Every Create call, and ContextMenuEntry, makes a new AppRequest over
 * those two shared dependencies, so no two handlers share a request object. Connection reuse
 * happens only through the static channel in WcfClient. The context-menu handler also gets a
 * DirectoryWrapper, which checks real directories.
 */
using ShellExtensions.Common.Adapter;
using ShellExtensions.Common.Extensions;
using ShellExtensions.Common.Services;

namespace ShellExtensions.Common
{
    public class ExtensionFactory : IExtensionFactory
    {
        private readonly IResourcesProvider _resourcesProvider;
        private readonly ISyncProcess _syncProcess;

        public ExtensionFactory(IResourcesProvider resourcesProvider, ISyncProcess syncProcess)
        {
            _resourcesProvider = resourcesProvider;
            _syncProcess = syncProcess;
        }

        /// <summary>
        /// Returns a new AppRequest on each call; that AppRequest in turn builds a fresh WcfClient
        /// for every request it forwards.
        /// </summary>
        private IAppRequest CreateWcfClientFactory()
        {
            return new AppRequest(_resourcesProvider, _syncProcess);
        }

        public IOverlayIconCheckExtension CreateOverlayIconCheckExtension()
        {
            return new OverlayIconCheckExtension(_resourcesProvider, CreateWcfClientFactory());
        }

        public IOverlayIconCheckCryptExtension CreateOverlayIconCheckCryptExtension()
        {
            return new OverlayIconCheckCryptExtension(_resourcesProvider, CreateWcfClientFactory());
        }

        public IOverlayIconErrorExtension CreateOverlayIconErrorExtension()
        {
            return new OverlayIconErrorExtension(_resourcesProvider, CreateWcfClientFactory());
        }

        public IOverlayIconErrorCryptExtension CreateOverlayIconErrorCryptExtension()
        {
            return new OverlayIconErrorCryptExtension(_resourcesProvider, CreateWcfClientFactory());
        }

        public IOverlayIconSyncExtension CreateOverlayIconSyncExtension()
        {
            return new OverlayIconSyncExtension(_resourcesProvider, CreateWcfClientFactory());
        }

        public IOverlayIconSyncCryptExtension CreateOverlayIconSyncCryptExtension()
        {
            return new OverlayIconSyncCryptExtension(_resourcesProvider, CreateWcfClientFactory());
        }

        public IContextMenuEntry ContextMenuEntry()
        {
            // The real DirectoryWrapper is wired in only here, because only the menu needs to tell
            // folders from files.
            return new ContextMenuEntry(_resourcesProvider, CreateWcfClientFactory(), new DirectoryWrapper());
        }
    }
}
