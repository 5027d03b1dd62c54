/*
 * Reads one JSON object of type T from a memory stream with DataContractJsonSerializer, starting
 * at the stream's current position.
 */
using System.IO;
using System.Runtime.Serialization.Json;

namespace Common.Extensions
{
	public static class DeserializeMemoryStreamExtension
	{
		public static T Deserialize<T>(this MemoryStream stream)
		{
			DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
			T result = (T)serializer.ReadObject(stream);
			return result;
		}
	}
}
