/*
 * Passes a share on by copying its link, emailing it or opening it in a browser.
 */
using App.Core.Models;
using Common.Infrastructure;

namespace App.Core.Helper
{
    [NoIocRegistrationRequired]
    public interface ISendShareManager
    {
        void CopyLink(Share validShare);
        void SendViaEmail(Share share);
        void OpenInBrowser(Share share);
    }
}
