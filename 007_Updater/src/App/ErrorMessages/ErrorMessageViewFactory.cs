/*
 * Builds each error message view with a new ErrorMessagePresenter that shares this factory's
 * process factory, so each Create call returns its own view and presenter pair.
 */
using Updater.Common.Adapter;

namespace Updater.App.ErrorMessages
{
    public class ErrorMessageViewFactory : IErrorMessageViewFactory
    {
        private readonly IProcessFactory _processFactory;

        public ErrorMessageViewFactory(
            IProcessFactory processFactory)
        {
            _processFactory = processFactory;
        }

        public IErrorMessageView Create()
        {
            return new ErrorMessageView(new ErrorMessagePresenter(_processFactory));
        }
    }
}
