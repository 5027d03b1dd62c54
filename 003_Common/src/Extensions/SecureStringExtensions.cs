/*
 * Copies a SecureString into a managed string through an unmanaged Unicode buffer, which is zeroed
 * and freed even when conversion fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Common.Extensions
{
	public static class SecureStringExtensions
	{
		public static string ToPlain(this SecureString value)
		{
			IntPtr valuePtr = IntPtr.Zero;
			try
			{
				valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
				return Marshal.PtrToStringUni(valuePtr);
			}
			finally
			{
				Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
			}
		}
	}
}
