/*
 * Shows a modal dialog telling the user a mandatory update failed, filling a fresh view with the
 * app icon, a system error image and localized title, text, button labels and FAQ link.
 */
using System.Drawing;
using Updater.App.Services;
using Updater.Common.Interfaces;

namespace Updater.App.ErrorMessages
{
    public class ErrorMessages : IErrorMessages
    {
        private readonly ICustomResourceManager _customResourceManager;
        private readonly IErrorMessageViewFactory _errorMessageViewFactory;
        private readonly IAppIconProvider _appIconProvider;


        public ErrorMessages(ICustomResourceManager customResourceManager, IErrorMessageViewFactory errorMessageViewFactory, IAppIconProvider appIconProvider)
        {
            _customResourceManager = customResourceManager;
            _errorMessageViewFactory = errorMessageViewFactory;
            _appIconProvider = appIconProvider;
        }

        public void DisplayMandatoryUpdateFailureMessage()
        {
            // A new view is created for every call, so no state carries over between dialogs.
            var view = _errorMessageViewFactory.Create();
            view.Icon = _appIconProvider.AppIcon;
            // Every string comes from the resource manager by key, so wording and the FAQ address
            // change without code edits.
            view.ErrorMessageTitle = _customResourceManager.GetValue("notify_error_mandatoryupdate_title");
            view.ErrorMessageText = _customResourceManager.GetValue("notify_error_mandatoryupdate_text");
            view.ErrorMessageImage = SystemIcons.Error;
            view.OKButtonText = _customResourceManager.GetValue("notify_error_mandatoryupdate_ok_button_text");
            view.FAQButtonText = _customResourceManager.GetValue("notify_error_mandatoryupdate_faq_button_text");
            view.FAQUrl = _customResourceManager.GetValue("notify_error_mandatoryupdate_faq_url");
            // Blocks until the user closes the dialog.
            view.ShowDialog();
        }
    }
}
