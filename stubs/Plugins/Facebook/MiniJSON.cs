// Stand-in for the Facebook SDK's MiniJSON: JSON text to and from dictionaries
// (Dictionary<string, object>), lists (List<object>), strings, longs, doubles, bools and null,
// handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		/// <summary>The value the JSON text holds, or null when it is not JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
					return ToObject(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty p in element.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement e in element.EnumerateArray()) list.Add(ToObject(e));
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long l;
					if (element.TryGetInt64(out l)) return l;
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string Serialize(object obj)
		{
			var stream = new MemoryStream();
			using (var writer = new Utf8JsonWriter(stream)) Write(writer, obj);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		private static void Write(Utf8JsonWriter writer, object value)
		{
			if (value == null) writer.WriteNullValue();
			else if (value is string) writer.WriteStringValue((string)value);
			else if (value is bool) writer.WriteBooleanValue((bool)value);
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				writer.WriteStartArray();
				foreach (object item in (IEnumerable)value) Write(writer, item);
				writer.WriteEndArray();
			}
			else if (value is char) writer.WriteStringValue(value.ToString());
			else if (value is float || value is double || value is decimal)
				writer.WriteNumberValue(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
			else if (value is int || value is long || value is short || value is byte || value is sbyte || value is uint || value is ushort)
				writer.WriteNumberValue(System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
			else if (value is ulong) writer.WriteNumberValue((ulong)value);
			else writer.WriteStringValue(value.ToString());
		}
	}
}
