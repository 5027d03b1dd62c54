/*
 * Treats a null sequence, or one whose enumerator has no first element, as empty, reading at most
 * one element.
 */
using System.Collections;

namespace Common.Extensions
{
	public static class IEnumerableExtensions
	{
		public static bool IsNullOrEmpty(this IEnumerable input)
		{
			if (input == null)
			{
				return true;
			}

			var enumerator = input.GetEnumerator();
			bool hasDataToEnumerate = enumerator.MoveNext();

			return hasDataToEnumerate == false;
		}
	}
}
