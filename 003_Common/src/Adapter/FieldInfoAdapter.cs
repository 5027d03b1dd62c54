/*
 * Wraps a reflected field so reads of its type and value can be faked.
 */
using System;
using System.Reflection;

namespace Common.Adapter;

// This exists to make Unit Testing possible
public class FieldInfoAdapter : IFieldInfo
{
    private readonly FieldInfo _fieldInfo;

    public FieldInfoAdapter(FieldInfo fieldInfo)
    {
        _fieldInfo = fieldInfo;
    }

    public Type? FieldType => _fieldInfo.FieldType;

    /// <summary>
    /// For a static field, the instance can be null.
    /// </summary>
    public object? GetValue(object? instance)
    {
        return _fieldInfo.GetValue(instance);
    }
}
