/*
 * Builds a two-column text dump of two objects of the same type for side-by-side comparison.
 * ToComparableString writes lines in a fixed order: runtime type names, hash codes, then every
 * public property and every public field of the static type T, each group sorted by name. Each
 * line has the form 'name: first   second', so matching and differing values can be read off line
 * by line.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Common.Extensions
{
	public static class GenericExtensions
	{
		/// <summary>
		/// Members come from typeof(T), not from the runtime types, so members that only a subclass
		/// declares are not listed even though the Type line shows the subclass name. Both
		/// arguments must be non-null, since GetType and GetHashCode are called on each.
		/// </summary>
		public static string ToComparableString<T>(this T first, T second) where T : class
		{
			StringBuilder resultBuilder = new StringBuilder();
			var type = typeof(T);

			AddTypeInfo(first, second, resultBuilder);
			AddHash(first, second, resultBuilder);
			AddProperties(first, second, resultBuilder, type);
			AddFields(first, second, resultBuilder, type);

			return resultBuilder.ToString();
		}

		private static void AddHash<T>(T first, T second, StringBuilder resultBuilder)
		{
			//Hashcode is a bit different for equal instances
			var firstHash = first.GetHashCode();
			var secondHash = second.GetHashCode();

			resultBuilder.AppendLine(LineFormat("HashCode", firstHash, secondHash));
		}

		private static void AddTypeInfo<T>(T first, T second,
			StringBuilder resultBuilder)
		{
			var firstTypeName = first.GetType().Name;
			var secondTypeName = second.GetType().Name;

			resultBuilder.AppendLine(LineFormat("Type", firstTypeName, secondTypeName));
		}

		private static void AddProperties<T>(T first, T second,
			StringBuilder resultBuilder, Type type)
		{
			//Sort properties alphabetically for easier comparison
			var properties = type.GetProperties().OrderBy(pInfo => pInfo.Name);

			foreach (var property in properties)
			{
				AddProperty(first, second, resultBuilder, property);
			}
		}

		private static void AddProperty<T>(T first, T second,
			StringBuilder resultBuilder, PropertyInfo propertyInfo)
		{
			var name = propertyInfo.Name;

			var firstValue = propertyInfo.GetValue(first);
			var secondValue = propertyInfo.GetValue(second);

			resultBuilder.AppendLine(LineFormat(name, firstValue, secondValue));
		}

		private static void AddFields<T>(T first, T second, StringBuilder resultBuilder, Type type)
		{
			//Sort fields alphabetically for easier comparison
			var fields = type.GetFields().OrderBy(pInfo => pInfo.Name);

			foreach (var field in fields)
			{
				AddField(first, second, resultBuilder, field);
			}
		}

		private static void AddField<T>(T first, T second, StringBuilder resultBuilder, FieldInfo fieldInfo)
		{
			var name = fieldInfo.Name;

			var firstValue = fieldInfo.GetValue(first);
			var secondValue = fieldInfo.GetValue(second);

			resultBuilder.AppendLine(LineFormat(name, firstValue, secondValue));
		}

		private static string LineFormat(string name, object firstValue, object secondValue)
		{
			// Example: a property Name with values "a" and "b" gives "Name: a   b"; a null value
			// prints as empty text.
			return $"{name}: {firstValue}   {secondValue}";
		}
	}
}
