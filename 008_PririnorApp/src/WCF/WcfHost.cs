/*
 * Serves shell-extension requests over CoreWCF: overlay-icon and menu queries, share actions, copy
 * destinations, crypt-container creation, settings and multifolder changes. The parameterless
 * constructor pulls every dependency from the static IoC container, so the container must be built
 * before the service creates an instance. Icon and menu queries ask a controller fetched from the
 * factory on each call. Share actions look the share up by path, act only on valid shares, and
 * report problems through log entries or UI error windows instead of returning them to the caller.
 */
using App.Core;
using App.Core.Crypt;
using App.Core.Helper;
using App.Core.HubCommunication;
using App.Core.Models;
using App.Core.Services;
using Autofac;
using CoreWCF;
using Common.IoC;
using Common.Logging;
using Core.MultifolderInterfaces;
using Hub.Common.MessageData;
using Hub.Common.MessageData.MessageBox;
using WCFClient;

namespace Pririnor.App.Wcf
{
    /// <summary>
    /// Faults sent back to the client include exception details, so any exception a method lets
    /// escape, such as from the icon, menu or multifolder calls, reaches the shell extension with
    /// its message.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class WcfHost : IWcfHost
    {
        private readonly ILogger                    _logger;
        private readonly IShareService              _shareService;
        private readonly ICopyToSyncFolderService   _copyToSyncFolderService;
        private readonly ICryptContainerCreationController _cryptContainerCreationController;
        private readonly IAppToUiCommunicator       _appToUiCommunicator;
        private readonly ISendShareManager          _sendShareManager;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext;
        private readonly IShellDisplayControllerFactory _shellDisplayControllerFactory;

        /// <summary>
        /// Resolution runs on every construction, and a missing registration throws here.
        /// ApplyCultureInfo also runs on each construction.
        /// </summary>
        public WcfHost()
        {
            _multifolderFeatureContext = IoCContainer.Container.Resolve<IMultifolderFeatureContext>();
            _logger                    = IoCContainer.Container.Resolve<ILogger>();
            _shareService              = IoCContainer.Container.Resolve<IShareService>();
            _copyToSyncFolderService   = IoCContainer.Container.Resolve<ICopyToSyncFolderService>();
            _cryptContainerCreationController = IoCContainer.Resolve<ICryptContainerCreationController>();
            _appToUiCommunicator = IoCContainer.Resolve<IAppToUiCommunicator>();
            _sendShareManager    = IoCContainer.Resolve<ISendShareManager>();
            _shellDisplayControllerFactory = IoCContainer.Resolve<IShellDisplayControllerFactory>();

            var cultureService          = IoCContainer.Container.Resolve<ICultureService>();
            cultureService.ApplyCultureInfo();
        }

        /// <summary>
        /// Controller() is called anew for each query, so the six icon checks and CanShowMenu use
        /// whatever controller the factory returns at that moment; none of them catches exceptions.
        /// </summary>
        public bool CanShowToSyncIcon(string path)
        {
            return _shellDisplayControllerFactory.Controller().CanShowToSyncIcon(path);
        }

        public bool CanShowToSyncIconForCrypt(string path)
        {
            return _shellDisplayControllerFactory.Controller().CanShowToSyncIconForCrypt(path);
        }

        public bool CanShowInSyncIcon(string path)
        {
            return _shellDisplayControllerFactory.Controller().CanShowInSyncIcon(path);
        }

        public bool CanShowInSyncIconForCrypt(string path)
        {
            return _shellDisplayControllerFactory.Controller().CanShowInSyncIconForCrypt(path);
        }

        public bool CanShowFailedIcon(string path)
        {
            return _shellDisplayControllerFactory.Controller().CanShowFailedIcon(path);
        }

        public bool CanShowFailedIconForCrypt(string path)
        {
            return _shellDisplayControllerFactory.Controller().CanShowFailedIconForCrypt(path);
        }

        /// <summary>
        /// No share lookup happens here; the UI receives only the path.
        /// </summary>
        public void OpenEditShare(string path)
        {
            var shareData = new ShareData()
            {
                Path = path,
            };

            _appToUiCommunicator.OpenEditShare(shareData);
        }

        public void OpenCreateShare(string path)
        {
            var shareData = new ShareData()
            {
                Path = path,
            };

            _appToUiCommunicator.OpenCreateShares(shareData);
        }

        /// <summary>
        /// RemoveAsync is not awaited; this catch sees exceptions thrown before the returned task
        /// starts, and a continuation logs and shows later failures of the task.
        /// </summary>
        public void RemoveShare(string path)
        {
            try
            {
                // OnlyOnFaulted skips the continuation when removal succeeds or is cancelled;
                // t.Exception then holds an AggregateException wrapping the failure.
                _shareService.RemoveAsync(path).ContinueWith(t =>
                {
                    _logger.Error("Deleting share failed | " + path, t.Exception);
                    _appToUiCommunicator.SendShowErrorWindow(DialogReason.DELETING_SHARE_FAILED);
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                // Reached only for exceptions thrown synchronously by RemoveAsync; it shows the
                // same error window as the continuation, so both failure paths look alike to the
                // user.
                _logger.Error("Deleting share failed | " + path, ex);
                _appToUiCommunicator.SendShowErrorWindow(DialogReason.DELETING_SHARE_FAILED);
            }
        }

        /// <summary>
        /// Shared by the three link actions for shares whose IsValid is false.
        /// </summary>
        private void ShowMessageShareTargetNotValid()
        {
            _appToUiCommunicator.SendShowErrorWindow(DialogReason.SHARE_TARGET_DELETED);
        }

        /// <summary>
        /// With no share for the path, NoSuchShareException is thrown and caught below, so it is
        /// only logged and no window appears. A share with IsValid false shows
        /// SHARE_TARGET_DELETED, and a valid share is sent by email. CopyShareLinkToClipboard and
        /// OpenShareInWebBrowser follow the same pattern.
        /// </summary>
        public void SendShareLinkViaEmail(string path)
        {
            try
            {
                var share = _shareService.GetByPath(path);

                if (share == null)
                {
                    throw new NoSuchShareException("Share is null");
                }

                if (share.IsValid)
                    _sendShareManager.SendViaEmail(share);
                else
                    ShowMessageShareTargetNotValid();
            }
            catch (Exception e)
            {
                // The catch covers the lookup, the null check and the send, so no exception from
                // them reaches the client.
                _logger.Error("Failed to send share via email | path: {0}", path, e);
            }
        }

        public void CopyShareLinkToClipboard(string path)
        {
            try
            {
                Share share = _shareService.GetByPath(path);

                if (share == null)
                {
                    throw new NoSuchShareException("Share is null");
                }

                if (share.IsValid)
                    _sendShareManager.CopyLink(share);
                else
                    ShowMessageShareTargetNotValid();
            }
            catch (Exception e)
            {
                _logger.Error("Failed to copy share to clipboard | path: {0}", path, e);
            }
        }

        public void OpenShareInWebBrowser(string path)
        {
            try
            {
                Share share = _shareService.GetByPath(path);

                if (share == null)
                {
                    throw new NoSuchShareException("Share is null");
                }

                if (share.IsValid)
                    _sendShareManager.OpenInBrowser(share);
                else
                    ShowMessageShareTargetNotValid();
            }
            catch (Exception e)
            {
                _logger.Error("Failed to open share in browser | path: {0}", path, e);
            }
        }

        public void OpenSendMailDialog(string path)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns an empty string on any failure, after logging and showing
        /// COPYDESTINATION_FAILED, so callers must treat an empty result as no destination.
        /// </summary>
        public string GetCopyDestination(string path)
        {
            try
            {
                return _copyToSyncFolderService.GetCopyDestination(path);
            }
            catch (Exception e)
            {
                _logger.Error("Failed to copy path: {0}", e);
                _appToUiCommunicator.SendShowErrorWindow(DialogReason.COPYDESTINATION_FAILED);
            }

            return string.Empty;
        }

        /// <summary>
        /// Failures are only logged; unlike the share actions, no error window is shown.
        /// </summary>
        public void CreateCryptContainer(string folderPath)
        {
            try
            {
                _cryptContainerCreationController.CreateCryptContainer(folderPath, false);
            }
            catch (Exception e)
            {
                _logger.Error("Failed creating crypt container", e);
            }
        }

        public void OpenSettings()
        {
            _appToUiCommunicator.OpenSettingsWindow("");
        }

        /// <summary>
        /// The returned array comes straight from the controller; this method adds no length or
        /// null checks.
        /// </summary>
        public bool[] CanShowMenu(string[] selectedPaths, string folderPath)
        {
            return _shellDisplayControllerFactory.Controller().CanShowMenu(selectedPaths, folderPath);
        }

        /// <summary>
        /// Neither multifolder call catches exceptions, so failures reach the client as faults.
        /// </summary>
        public void AddMultifolder(string folderPath)
        {
            _multifolderFeatureContext.PrepareAdd(folderPath);
        }

        public void RemoveMultifolder(string selectedPath)
        {
            _multifolderFeatureContext.Remove(selectedPath);
        }
    }
}
