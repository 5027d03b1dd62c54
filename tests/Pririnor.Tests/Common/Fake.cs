using System.Reflection;

namespace Pririnor.Tests.Common;

/// <summary>
/// An interface instance whose members answer from the given values by member name (property
/// getters by property name) and otherwise return the type's default.
/// </summary>
public class Fake : DispatchProxy
{
    private IReadOnlyDictionary<string, object> _values = new Dictionary<string, object>();

    public static T Of<T>(IReadOnlyDictionary<string, object> values = null) where T : class
    {
        var proxy = Create<T, Fake>();
        ((Fake)(object)proxy)._values = values ?? new Dictionary<string, object>();
        return proxy;
    }

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        var name = targetMethod.Name.StartsWith("get_") ? targetMethod.Name[4..] : targetMethod.Name;
        if (_values.TryGetValue(name, out var value))
        {
            return value is Delegate d ? d.DynamicInvoke(args) : value;
        }
        var type = targetMethod.ReturnType;
        return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
}
