/*
 * Contract that looks up a callable UI broker method handle by name.
 */
using Common.Infrastructure;

namespace Hub
{
    [NoIocRegistrationRequired]
    public interface IUiBrokerReflectionHelper
    {
        IUiBrokerMethodInfo MethodInfoForUiBroker(string methodName);
    }
}
