/*
 * Wraps System.Convert's hex encoding and decoding behind IConvert, so Crypto depends on an
 * interface instead of the static class.
 */
namespace Security.Adapter;

public interface IConvert
{
	string ToHexString(byte[] inArray);
	byte[] FromHexString(string inStr);
}

public class ConvertAdapter: IConvert
{
    public string ToHexString(byte[] inArray)
    {
	    return System.Convert.ToHexString(inArray);
    }

    public byte[] FromHexString(string inStr)
    {
	    return System.Convert.FromHexString(inStr);
    }
}
