using System.Reflection;

namespace Common.Adapter;

// This exists to make Unit Testing possible
public class FieldInfoFactory : IFieldInfoFactory
{
    /// <summary>
    /// Wraps an existing FieldInfo; no lookup happens here.
    /// </summary>
    public IFieldInfo CreateFieldInfo(FieldInfo fieldInfo)
    {
        return new FieldInfoAdapter(fieldInfo);
    }
}
