/*
 * Per-type view listing field reflectors, either without flags or for the given BindingFlags. The
 * factory builds one from a Type or from an object instance.
 */
using System.Reflection;
using Common.Infrastructure;

namespace Common.Reflection
{
    [NoIocRegistrationRequired]
    public interface ITypeReflector
    {
        IFieldReflector[] GetFieldReflectors();
        IFieldReflector[] GetFieldReflectors(BindingFlags bindingFlags);
    }

    public interface ITypeReflectorFactory
    {
        ITypeReflector CreateTypeReflector(System.Type type);
        ITypeReflector GetTypeReflector(object instance);
    }
}
