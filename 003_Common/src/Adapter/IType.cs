/*
 * Wraps a Type for field reflection: the factory wraps a Type, which lists its fields, optionally
 * filtered by binding flags.
 */
using System;
using System.Reflection;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IType
    {
        FieldInfo[] GetFields();

        FieldInfo[] GetFields(BindingFlags bindingFlags);
    }

    public interface ITypeFactory
    {
        IType CreateType(Type type);
    }
}
