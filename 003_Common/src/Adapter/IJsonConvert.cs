/*
 * Serializes and deserializes typed objects as JSON text, and parses text into IJObject.
 */
namespace Common.Adapter
{
    public interface IJsonConvert
    {
        string SerializeObject<TObject>(TObject data);
        TObject DeserializeObject<TObject>(string json);
        IJObject Parse(string inputString);
    }
}
