/*
 * Holds a parsed JSON object so single properties can be overwritten and the text written back
 * out.
 */
using Newtonsoft.Json.Linq;

namespace Common.Adapter;

public class JObjectAdapter : IJObject
{
    private readonly JObject _original;

    public JObjectAdapter(string inputText)
    {
        // Parse throws if the text is not a JSON object.
        _original = JObject.Parse(inputText);
    }

    public void ReplaceValue(string attributeName, string value)
    {
        // Adds the property if it is absent, otherwise replaces it, as a JSON string.
        _original[attributeName] = value;
    }

    public override string ToString()
    {
        return _original.ToString();
    }
}
