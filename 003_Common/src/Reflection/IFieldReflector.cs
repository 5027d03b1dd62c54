/*
 * Reflection helpers for one field: type checks and reading the field's value from an instance. A
 * factory turns a single FieldInfo or an array of them into reflectors.
 */
using System.Reflection;
using Common.Infrastructure;

namespace Common.Reflection
{
    [NoIocRegistrationRequired]
    public interface IFieldReflector
    {
        bool HasType(System.Type type);
        bool HasSubTypeOf(System.Type type);
        object GetValue(object instance);
    }

    public interface IFieldReflectorFactory
    {
        IFieldReflector CreateFieldReflector(FieldInfo fieldInfo);
        IFieldReflector[] CreatefFieldReflectors(FieldInfo[] fieldInfos);
    }
}
