using Common.Infrastructure;

namespace App.Core.DeleteDb
{
    // This class is not NoIocRegistrationRequired, because it has real business logic with many side effects
    // It needs to be tested.
    public interface IDeleteDbController
    {
        void HandleDeleteDbRequest();
        void HandleDeleteLocalUserContextRequest();
    }

    /// <summary>
    /// Creates a new controller on each call.
    /// </summary>
    public interface IDeleteDbControllerFactory
    {
        IDeleteDbController Create();
    }
}
