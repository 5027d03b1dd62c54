/*
 * Creates delete-database controllers by resolving IDeleteDbController from the IoC container each
 * time Create is called.
 */
using Common.IoC;

namespace App.Core.DeleteDb
{
    public class DeleteDbControllerFactory : IDeleteDbControllerFactory
    {
        public IDeleteDbController Create()
        {
            return IoCContainer.Resolve<IDeleteDbController>();
        }
    }
}
