/*
 * Renders one object as multi-line text for diagnostics: its runtime type name, hash code, then
 * public properties and public fields, each group sorted by name, one 'name: value' line per
 * member. A null object gives a fixed message instead of an exception. Unlike the two-object
 * ToComparableString helper, members are read from the object's runtime type, so subclass members
 * appear too.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Common.Extensions
{
	public static class ObjectExtensions
	{
		public static string ToFullString(this object o)
		{
			if (o == null)
			{
				return "object is null";
			}

			StringBuilder resultBuilder = new StringBuilder();

			var type = o.GetType();

			AddTypeInfo(o, resultBuilder);
			AddHash(o, resultBuilder);
			AddProperties(o, resultBuilder, type);
			AddFields(o, resultBuilder, type);

			return resultBuilder.ToString();
		}

		private static void AddProperties(object o, StringBuilder resultBuilder, Type type)
		{
			//Sort properties alphabetically for easier comparison
			var properties = type.GetProperties().Where(pInfo => pInfo.GetIndexParameters().Length == 0).OrderBy(pInfo => pInfo.Name);

			foreach (PropertyInfo propertyInfo in properties)
			{
				AddProperty(o, resultBuilder, propertyInfo);
			}
		}

		private static string LineFormat(string name, object value)
		{
			return $"{name}: {value}";
		}

		private static void AddProperty(object o, StringBuilder resultBuilder, PropertyInfo propertyInfo)
		{
			string name = propertyInfo.Name;
			// A getter that throws makes the whole ToFullString call throw; a null value prints as
			// 'Name: ' with nothing after it.
			object value = propertyInfo.GetValue(o);
			resultBuilder.AppendLine(LineFormat(name, value));
		}

		private static void AddFields(object o, StringBuilder resultBuilder, Type type)
		{
			//Sort fields alphabetically for easier comparison
			var fields = type.GetFields().OrderBy(pInfo => pInfo.Name);

			foreach (FieldInfo field in fields)
			{
				AddField(o, resultBuilder, field);
			}
		}

		private static void AddField(object o, StringBuilder resultBuilder, FieldInfo fieldInfo)
		{
			var name = fieldInfo.Name;
			var firstValue = fieldInfo.GetValue(o);
			resultBuilder.AppendLine(LineFormat(name, firstValue));
		}

		private static void AddHash(object o, StringBuilder resultBuilder)
		{
			//Hashcode is a bit different for equal instances
			var firstHash = o.GetHashCode();

			resultBuilder.AppendLine(LineFormat("HashCode", firstHash));
		}

		private static void AddTypeInfo(object o, StringBuilder resultBuilder)
		{
			var firstTypeName = o.GetType().Name;

			resultBuilder.AppendLine(LineFormat("Type", firstTypeName));
		}
	}
}
