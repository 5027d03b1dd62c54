/*
 * Supplies List and IList helpers for emptying with capacity release, null-skipping adds,
 * element-wise cloning, fixed-size chunking, and logging contents through a container-resolved
 * logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.IoC;
using Common.Logging;

namespace Common.Extensions
{
    public static class ListExtensions
    {
        public static void ClearCompletely<T>(this List<T> list)
        {
            list.Clear();
            // Runs after Clear so the zero count lets the capacity shrink, freeing the backing
            // array.
            list.TrimExcess();
        }

        public static void AddIfNotNull<T>(this IList<T> list, T item)
        {
            // For a value-type T this check is always true, so every item is added.
            if (item != null)
            {
                list.Add(item);
            }
        }

        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }

        public static List<List<T>> ToChunks<T>(this List<T> values, int chunkSize)
        {
            // Index divided by chunkSize picks the group: five items with chunkSize 2 give
            // [a,b],[c,d],[e]; chunkSize 0 throws DivideByZeroException.
            return values.Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }

        /// Prints all elements of the list.
        public static void Log<T>(this IReadOnlyList<T> list, Func<T, string> printMessage)
        {
            var logger = IoCContainer.Resolve<ILogger>();
            var sb = new StringBuilder();
            sb.AppendLine($"List of {typeof(T).Name} contains {list.Count} elements.");
            foreach (var element in list)
            {
                sb.AppendLine(printMessage(element));
            }
            logger.Info(sb.ToString(), null);
        }
    }
}
