/*
 * Decodes a byte array as UTF-8 text via an extension method.
 */
using System.Text;

namespace Common.Extensions
{
	public static class ByteExtensions
	{
		public static string GetString(this byte[] source)
		{
			return Encoding.UTF8.GetString(source);
		}
	}
}
