/*
 * Declares a factory that gives callers an IErrorMessageView, a disposable window they show and
 * then dispose.
 */
namespace Updater.App.ErrorMessages
{
    public interface IErrorMessageViewFactory
    {
        IErrorMessageView Create();
    }
}
