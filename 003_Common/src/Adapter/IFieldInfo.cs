/*
 * Wraps reflected fields: the factory turns a FieldInfo into IFieldInfo, which exposes the field's
 * type and reads its value.
 */
using System;
using System.Reflection;

namespace Common.Adapter
{
    [Infrastructure.NoIocRegistrationRequired]
    public interface IFieldInfo
    {
        Type FieldType { get; }
        object GetValue(object instance);
    }

    public interface IFieldInfoFactory
    {
        IFieldInfo CreateFieldInfo(FieldInfo fieldInfo);
    }
}
