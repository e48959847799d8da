/*
 * Converts JSON text into plain objects and plain objects back into JSON text with
 * System.Text.Json. Deserialize parses the text into a JsonDocument, and ToObject walks its
 * elements recursively into dictionaries, lists and values. Serialize has Write walk the object
 * graph recursively into a Utf8JsonWriter over a memory stream, then decodes the bytes as UTF-8.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Altitude.Game
{
	/// <summary>
	/// JSON to and from plain objects: Dictionary&lt;string, object&gt;, List&lt;object&gt;, string,
	/// bool, null and numbers (int when it fits, else long, else double).
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// Null for null, empty or invalid text.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}

			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					// ToObject runs inside the using because elements are only valid until the
					// document is disposed; it copies every value out first.
					return ToObject(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>
		/// Dictionaries (keys written with ToString), lists, strings, numbers, bools and null;
		/// anything else, enums included, is written as its ToString.
		/// </summary>
		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(writer, obj);
				}
				// The writer has been disposed, and so flushed, by this point; reading the stream
				// before that would miss buffered bytes.
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						// With a duplicate key, the later value overwrites the earlier one.
						dict[property.Name] = ToObject(property.Value);
					}
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					int i;
					long l;
					// For example, 5 gives int 5, 3000000000 gives a long, and 1.5 fails both
					// tries and gives a double.
					if (element.TryGetInt32(out i))
					{
						return i;
					}
					if (element.TryGetInt64(out l))
					{
						return l;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		static void Write(Utf8JsonWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNullValue();
			}
			else if (value is string)
			{
				// Strings are tested before IEnumerable because a string is enumerable and would
				// otherwise be written as an array of its chars.
				writer.WriteStringValue((string)value);
			}
			else if (value is bool)
			{
				writer.WriteBooleanValue((bool)value);
			}
			else if (value is IDictionary)
			{
				// Dictionaries are tested before IEnumerable for the same reason, so they come out
				// as objects, not arrays.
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
				foreach (object item in (IEnumerable)value)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (value is float)
			{
				writer.WriteNumberValue((float)value);
			}
			else if (value is double)
			{
				writer.WriteNumberValue((double)value);
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int ||
				value is uint || value is long || value is ulong || value is decimal)
			{
				// Every integer type converts to decimal exactly, ulong values above long's range
				// included.
				writer.WriteNumberValue(Convert.ToDecimal(value));
			}
			else
			{
				writer.WriteStringValue(value.ToString());
			}
		}
	}
}
