// Stand-in for the JsonObject JSON helper library used by the game: parses and writes JSON through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonObject
{
    /// <summary>
    /// A JSON object held as a dictionary of plain values. Parsed objects become JSON, arrays object[],
    /// numbers int, long or double. The To* readers are forgiving: a missing key gives 0, false, "",
    /// an empty JSON or an empty array, and numbers, strings and booleans convert into each other.
    /// </summary>
    public class JSON
    {
        // DateTime values are written without a zone suffix so DateTime.Parse gives back the same clock value.
        private const string DateFormat = "yyyy-MM-ddTHH:mm:ss.fffffff";

        private static readonly CultureInfo _invariant = CultureInfo.InvariantCulture;

        private static readonly JsonDocumentOptions _readOptions =
            new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        private static readonly JsonWriterOptions _writeOptions =
            new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public JSON()
        {
        }

        /// <summary>Parses JSON text; empty text or a root that is not an object gives an empty object, bad text throws JsonException.</summary>
        public JSON(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return;
            using (JsonDocument document = JsonDocument.Parse(text, _readOptions))
            {
                if (document.RootElement.ValueKind == JsonValueKind.Object)
                {
                    fields = ((JSON)FromElement(document.RootElement)).fields;
                }
            }
        }

        /// <summary>The stored value, or null when the key is missing.</summary>
        public object this[string key] =>
            fields != null && key != null && fields.TryGetValue(key, out object value) ? value : null;

        /// <summary>This object written as compact JSON text.</summary>
        public string serialized => Serialize(this);

        public string ToString(string key) => ToText(this[key]) ?? "";

        public int ToInt(string key) => ToInt32(this[key]);

        public float ToFloat(string key) => (float)ToDouble(this[key]);

        public bool ToBoolean(string key) => ToBool(this[key]);

        /// <summary>The nested object, or an empty JSON when the key is missing or holds no object.</summary>
        public JSON ToJSON(string key) => ToJson(this[key]) ?? new JSON();

        /// <summary>The array converted element by element to T; an empty array when the key holds no array.</summary>
        public T[] ToArray<T>(string key)
        {
            IEnumerable sequence = this[key] as IEnumerable;
            if (sequence == null || sequence is string || sequence is IDictionary)
            {
                return new T[0];
            }
            return sequence.Cast<object>().Select(ConvertTo<T>).ToArray();
        }

        public override string ToString() => serialized;

        private static T ConvertTo<T>(object item)
        {
            if (item is T typed) return typed;
            Type type = typeof(T);
            if (type == typeof(string)) return (T)(object)ToText(item);
            if (type == typeof(JSON)) return (T)(object)ToJson(item);
            if (type == typeof(int)) return (T)(object)ToInt32(item);
            if (type == typeof(bool)) return (T)(object)ToBool(item);
            try
            {
                return item == null ? default(T) : (T)Convert.ChangeType(item, Nullable.GetUnderlyingType(type) ?? type, _invariant);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        private static string ToText(object value)
        {
            if (value == null) return null;
            if (value is string text) return text;
            if (value is DateTime time) return time.ToString(DateFormat, _invariant);
            if (value is bool || value is JSON || value is IEnumerable) return Serialize(value);
            return Convert.ToString(value, _invariant);
        }

        private static double ToDouble(object value)
        {
            if (value == null) return 0;
            if (value is bool flag) return flag ? 1 : 0;
            if (value is string text)
            {
                return double.TryParse(text.Trim(), NumberStyles.Float, _invariant, out double number) ? number : 0;
            }
            try
            {
                return value is IConvertible ? Convert.ToDouble(value, _invariant) : 0;
            }
            catch (Exception)
            {
                return 0; // DateTime and other values with no number in them
            }
        }

        private static int ToInt32(object value)
        {
            if (value is int whole) return whole;
            double number = Math.Round(ToDouble(value));
            if (double.IsNaN(number)) return 0;
            return number >= int.MaxValue ? int.MaxValue : number <= int.MinValue ? int.MinValue : (int)number;
        }

        private static bool ToBool(object value)
        {
            if (value is bool flag) return flag;
            if (value is string text && bool.TryParse(text.Trim(), out bool parsed)) return parsed;
            return ToDouble(value) != 0;
        }

        private static JSON ToJson(object value)
        {
            if (value is JSON json) return json;
            if (value is Dictionary<string, object> dictionary) return new JSON { fields = dictionary };
            if (!(value is string text) || !text.TrimStart().StartsWith("{", StringComparison.Ordinal)) return null;
            try
            {
                return new JSON(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSON json = new JSON();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        json.fields[property.Name] = FromElement(property.Value);
                    }
                    return json;
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(FromElement).ToArray();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    if (element.TryGetInt32(out int small)) return small;
                    if (element.TryGetInt64(out long big)) return big;
                    return element.GetDouble();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return element.GetBoolean();
                default:
                    return null;
            }
        }

        private static string Serialize(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, _writeOptions))
            {
                WriteValue(writer, value);
                writer.Flush();
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void WriteValue(Utf8JsonWriter writer, object value)
        {
            if (value is JSON json)
            {
                value = json.fields ?? new Dictionary<string, object>();
            }
            if (value == null || value is string || !(value is IEnumerable))
            {
                WriteScalar(writer, value);
            }
            else if (value is IDictionary dictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in dictionary)
                {
                    writer.WritePropertyName(Convert.ToString(entry.Key, _invariant));
                    WriteValue(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                {
                    WriteValue(writer, item);
                }
                writer.WriteEndArray();
            }
        }

        private static void WriteScalar(Utf8JsonWriter writer, object value)
        {
            // Enums report the type code of their underlying integer, so they are written as numbers.
            switch (Convert.GetTypeCode(value))
            {
                case TypeCode.Empty:
                    writer.WriteNullValue();
                    break;
                case TypeCode.Boolean:
                    writer.WriteBooleanValue((bool)value);
                    break;
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    writer.WriteNumberValue(Convert.ToInt64(value, _invariant));
                    break;
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    writer.WriteNumberValue(Convert.ToUInt64(value, _invariant));
                    break;
                case TypeCode.Single:
                    float single = (float)value;
                    if (float.IsFinite(single)) writer.WriteNumberValue(single); else writer.WriteNullValue();
                    break;
                case TypeCode.Double:
                    double number = (double)value;
                    if (double.IsFinite(number)) writer.WriteNumberValue(number); else writer.WriteNullValue();
                    break;
                case TypeCode.Decimal:
                    writer.WriteNumberValue((decimal)value);
                    break;
                case TypeCode.DateTime:
                case TypeCode.Char:
                case TypeCode.String:
                    writer.WriteStringValue(ToText(value));
                    break;
                default:
                    JsonSerializer.Serialize(writer, value, value.GetType());
                    break;
            }
        }
    }
}
