/*
 * Shortens text to at most maxSize characters, adding "..." only when maxSize exceeds 3.
 */
using System;

namespace Common.Extensions
{
	public static class StringExtension
	{
		public static string Ellipsis(this string input, int maxSize)
		{
			if (maxSize < 0)
			{
				throw new ArgumentException($"Argument maxSize can not be negative, but is {maxSize}.");
			}

			if (maxSize <= 3 && input.Length > maxSize)
			{
				return input.Substring(0, maxSize);
			}

			// Example: maxSize 10 on a 15-character string keeps 7 characters plus "...", 10 in
			// total.
			if (maxSize > 3 && input.Length > maxSize)
			{
				return $"{input.Substring(0, maxSize - 3)}...";
			}

			return input;
		}
	}
}
