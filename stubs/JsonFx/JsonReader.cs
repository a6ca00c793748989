// Stand-in for JsonFx (JsonFx.Json): JsonReader, reading JSON text into typed objects; hands on to Newtonsoft.Json.
using System;

namespace JsonFx.Json
{
	public class JsonReader
	{
		private readonly string source;

		public JsonReader(string input)
		{
			source = input;
		}

		public T Deserialize<T>()
		{
			return (T)Deserialize(typeof(T));
		}

		public object Deserialize(Type type)
		{
			// An empty input reads as no value, as JsonFx does.
			if (string.IsNullOrWhiteSpace(source))
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			try {
				return Newtonsoft.Json.JsonConvert.DeserializeObject(source, type, JsonFxContract.Settings(false));
			} catch (Newtonsoft.Json.JsonException e) {
				throw new JsonDeserializationException(e.Message, e);
			}
		}

		public static T Deserialize<T>(string value)
		{
			return new JsonReader(value).Deserialize<T>();
		}
	}

	public class JsonDeserializationException : Exception
	{
		public JsonDeserializationException(string message, Exception inner) : base(message, inner) { }
	}
}
