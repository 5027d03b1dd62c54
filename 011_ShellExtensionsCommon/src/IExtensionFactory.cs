/*
 * Contract for creating the six overlay-icon handlers and the context-menu handler.
 * ExtensionFactory returns a new instance from every call.
 */
using ShellExtensions.Common.Extensions;

namespace ShellExtensions.Common
{
    public interface IExtensionFactory
    {
        IOverlayIconCheckExtension CreateOverlayIconCheckExtension();

        IOverlayIconCheckCryptExtension CreateOverlayIconCheckCryptExtension();

        IOverlayIconErrorExtension CreateOverlayIconErrorExtension();

        IOverlayIconErrorCryptExtension CreateOverlayIconErrorCryptExtension();

        IOverlayIconSyncExtension CreateOverlayIconSyncExtension();

        IOverlayIconSyncCryptExtension CreateOverlayIconSyncCryptExtension();

        IContextMenuEntry ContextMenuEntry();
    }
}
