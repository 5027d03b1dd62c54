/*
 * Wraps a Type so its fields can be listed through IType.
 */
using System;
using System.Reflection;

namespace Common.Adapter;

public class TypeFactory : ITypeFactory
{
    public IType CreateType(Type type) => new TypeAdapter(type);
}

public class TypeAdapter : IType
{
    private readonly Type _type;

    public TypeAdapter(Type type)
    {
        _type = type;
    }

    /// <summary>
    /// Without binding flags, only public fields are returned.
    /// </summary>
    public FieldInfo[] GetFields() => _type.GetFields();

    public FieldInfo[] GetFields(BindingFlags bindingFlags) => _type.GetFields(bindingFlags);
}
