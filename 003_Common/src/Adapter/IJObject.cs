/*
 * Wraps a parsed JSON object whose attribute values can be replaced by name, with ToString
 * yielding text.
 */
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IJObject
    {
        void ReplaceValue(string attributeName, string value);
        string ToString();
    }
}
