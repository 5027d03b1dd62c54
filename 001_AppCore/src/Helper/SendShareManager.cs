/*
 * Carries out user actions on a share link: opening a prefilled mail, copying the link to the
 * clipboard, or opening it in the browser. Each action logs the problem and shows the
 * ShareLinkNotFound error window when the share is null. When the action throws, it logs the error
 * and shows the OperationFailed window.
 */
using App.Core.HubCommunication;
using App.Core.Models;
using Common.Adapter;
using Common.Logging;
using System;
using System.Diagnostics;
using System.Threading;
using Windows.Common.Adapter.Clipboard;

namespace App.Core.Helper;

public class SendShareManager : ISendShareManager
{
    private readonly ILogger _log;
    private readonly IAppToUiCommunicator _communicator;
    private readonly IProcessFactory _processFactory;
    private readonly IClipboard _clipboard;

    public SendShareManager(ILogger log, IAppToUiCommunicator communicator, IProcessFactory processFactory,
        IClipboard clipboard)
    {
        _log = log;
        _communicator = communicator;
        _processFactory = processFactory;
        _clipboard = clipboard;
    }

    public void SendViaEmail(Share share)
    {
        if (share == null)
        {
            _log.Error("Failed to send sharelink via email, because sharelink is NULL");
            ShareLinkNotFoundDialog();
            return;
        }

        try
        {
            // The link goes into the mailto body under a fixed subject. UseShellExecute lets the
            // shell pass the mailto URI to the default mail program.
            var process = new ProcessStartInfo
            {
                FileName = "mailto:?subject=Share Link" + "&body=" + share.Uri,
                UseShellExecute = true
            };
            // Started through the process factory, unlike OpenInBrowser, which calls Process.Start
            // directly.
            _processFactory.Start(process);
        }
        catch (Exception e)
        {
            _log.Error("Failed to send sharelink {0} via email program", share.Uri, e);
            OperationFailedDialog();
        }
    }

    public void CopyLink(Share share)
    {
        if (share == null)
        {
            _log.Error("Failed to copy sharelink, because sharelink is NULL");
            ShareLinkNotFoundDialog();
            return;
        }

        try
        {
            // The clipboard is set on a dedicated thread. On Windows that thread is put into a
            // single-threaded apartment, which clipboard access requires there. Join blocks the
            // caller until the thread has finished.
            var staThread = new Thread(
                 () => _clipboard.SetText(share.Uri)
                );
            if (OperatingSystem.IsWindows()) staThread.SetApartmentState(ApartmentState.STA);
            staThread.Start();
            staThread.Join();
        }
        catch (Exception e)
        {
            _log.Error("Failed to copy sharelink {0}", share.Uri, e);
            OperationFailedDialog();
        }
    }

    public void OpenInBrowser(Share share)
    {
        if (share == null)
        {
            _log.Error("Failed to show sharelink in browser, because sharelink is NULL");
            ShareLinkNotFoundDialog();
            return;
        }

        try
        {
            // The URI is handed to the shell, which opens it with the default handler for its
            // scheme.
            Process.Start(new ProcessStartInfo {FileName = share.Uri, UseShellExecute = true});
        }
        catch (Exception e)
        {
            _log.Error("Failed to show sharelink {0} in browser", share.Uri, e);
            OperationFailedDialog();
        }
    }

    /// <summary>
    /// Both dialog helpers only ask the UI to show an error window for the given reason; they do
    /// not log.
    /// </summary>
    private void ShareLinkNotFoundDialog()
    {
        _communicator.SendShowErrorWindow(Hub.Common.MessageData.MessageBox.DialogReason.ShareLinkNotFound);
    }

    private void OperationFailedDialog()
    {
        _communicator.SendShowErrorWindow(Hub.Common.MessageData.MessageBox.DialogReason.OperationFailed);
    }
}
