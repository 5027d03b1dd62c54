/*
 * Classifies IOExceptions by comparing their HResult with fixed values, two for disk space and one
 * for access denied.
 */
using System.IO;

namespace Common.Extensions
{
	public static class IoExceptionExtensions
	{
		public static bool IsInsufficientDiskSpace(this IOException exception)
		{
			return exception.HResult == -2147024857 || exception.HResult == -2147024784;
		}

		public static bool IsAccessDenied(this IOException exception)
		{
			return exception.HResult == -2147024891;
		}
	}
}
