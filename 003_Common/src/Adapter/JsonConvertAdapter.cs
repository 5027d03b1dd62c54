/*
 * Forwards to Newtonsoft's JsonConvert with default settings and wraps parsed objects in
 * JObjectAdapter.
 */
using Newtonsoft.Json;

namespace Common.Adapter;

public class JsonConvertAdapter : IJsonConvert
{
    public string SerializeObject<TObject>(TObject data)
    {
        return JsonConvert.SerializeObject(data);
    }

    public TObject? DeserializeObject<TObject>(string json)
    {
        // The JSON literal null yields null.
        return JsonConvert.DeserializeObject<TObject>(json);
    }

    public IJObject Parse(string inputString)
    {
        return new JObjectAdapter(inputString);
    }
}
