/*
 * Classifies exceptions by Windows error code: sharing or lock violations via the Win32 code or
 * the matching HRESULT, and low disk space via one fixed HRESULT.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.Extensions
{
	public static class ExceptionExtensions
	{
		public static bool IsSharingViolation(this Exception ex)
		{
			if (ex == null)
			{
				return false;
			}

			if (ex is System.ComponentModel.Win32Exception win32ex)
			{
				var code = win32ex.NativeErrorCode;

				// ERROR_SHARING_VIOLATION = 32, ERROR_LOCK_VIOLATION = 33.
				return code == 32 || code == 33;
			}

			// Exceptions that are not Win32Exception are checked through their HRESULT, cast to
			// uint so it can match the hex constants below.
			var hresult = (uint)Marshal.GetHRForException(ex);

			// HRESULT 0x80070020 / 0x80070021 corresponding to Win32 codes 32/33.
			return hresult == 0x80070020u || hresult == 0x80070021u;
		}

		public static bool IsInsufficientDiscSpace(this Exception ex)
		{
			return ex != null && Marshal.GetHRForException(ex) == -2147024784;
		}
	}
}
