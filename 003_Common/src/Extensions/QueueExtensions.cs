/*
 * Appends each item of a sequence to a queue, in enumeration order.
 */
using System.Collections.Generic;

namespace Common.Extensions
{
	public static class QueueExtensions
	{
		public static void EnqueueRange<T>(this Queue<T> queue, IEnumerable<T> range)
		{
			foreach(T item in range)
			{
				queue.Enqueue(item);
			}
		}
	}
}
