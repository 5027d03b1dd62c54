/*
 * A single asynchronous step that receives an InitialSyncContext.
 */
using Common.Infrastructure;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps
{
    [NoIocRegistrationRequired]
    public interface IInitialSyncStep
    {
        Task Execute(InitialSyncContext context);
    }
}
