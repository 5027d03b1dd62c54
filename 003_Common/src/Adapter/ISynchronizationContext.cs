using System.Threading;
using Common.Infrastructure;

namespace Common.Adapter
{
    // ReSharper disable once InconsistentNaming

    /// <summary>
    /// We have a static version of Synchronization context.  
    /// We should avoid using the instance, especially in asynchronous methods.  
    /// Using the instance will cause crosstalk when invoked in asynchronous services.
    /// 
    /// Using the instance also breaks singleton design.
    /// </summary>    
    [NoIocRegistrationRequired]
    public interface ISynchronizationContext
    {
        /// <summary>
        /// Queues the callback asynchronously on the captured context.
        /// </summary>
        void Post(SendOrPostCallback d, object state);
    }
}
