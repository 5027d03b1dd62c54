/*
 * Handles the buttons of an error message view: the FAQ button starts a process on the view's
 * FAQUrl through the injected process factory, and the OK button closes the view.
 */
using Updater.Common.Adapter;

namespace Updater.App.ErrorMessages
{
    public class ErrorMessagePresenter : IErrorMessagePresenter
    {
        private readonly IProcessFactory _processFactory;

        public ErrorMessagePresenter(IProcessFactory processFactory)
        {
            _processFactory = processFactory;
        }

        public void OnFAQButtonClicked(IErrorMessageView errorMessageView)
        {
            _processFactory.Start(errorMessageView.FAQUrl);
        }

        public void OnOKButtonClicked(IErrorMessageView errorMessageView)
        {
            errorMessageView.Close();
        }
    }
}
