using System.Security;
using System.Text;

namespace Common.Extensions
{
	public static class StringExtensions
	{
		/// <summary>
		/// Always encodes as UTF-8, the counterpart of ByteExtensions.GetString.
		/// </summary>
		public static byte[] GetBytes(this string source)
		{
			return Encoding.UTF8.GetBytes(source);
		}

		/// <summary>
		/// The returned SecureString is neither read-only nor disposed here, so the caller owns it.
		/// A null input throws.
		/// </summary>
		public static SecureString ToSecureString(this string plainString)
		{ 
			SecureString secureString = new SecureString();
			foreach (char c in plainString)
			{ 
				secureString.AppendChar(c); 
			}
			return secureString; 
		}

		/// <remarks>
		/// If you call 'intern' on a lot of different strings 'huge amount' amount of memory may be used
		/// and that's why you should NEVER intern whole SQL statements or XML documents.
		/// But by interning a short statement you DO get performance and that's why a comment 
		/// describing 'WHY' is essential!!!
		/// </remarks>
		public static string PreventDuplicate(this string source)
		{
			// Null and empty are returned unchanged and are not interned.
			return string.IsNullOrEmpty(source) ? source : string.Intern(source);
		}
	}
}
