/*
 * Holds one process-wide Autofac container that callers must set before use. While Container is
 * still unset, both Resolve overloads return null instead of throwing.
 */
using Autofac;
using Autofac.Core;

namespace Common.IoC
{
    public static class IoCContainer
    {
        public static IContainer Container { get; set; }
        public static TResult Resolve<TResult>() where TResult : class
        {
            return Container?.Resolve<TResult>();
        }

        public static TResult Resolve<TResult>(params Parameter[] parameters) where TResult : class
        {
            return Container?.Resolve<TResult>(parameters);
        }
    }
}
