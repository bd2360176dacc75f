/*
 * Maps loosely typed JSON flags onto bool and bool? properties when reading. Writes them back as
 * the numbers 1 and 0.
 */
using System;
using Newtonsoft.Json;

namespace TelnoZa.Converters.JsonConverters
{
    /// <summary>
    /// Reads 0/1 (or true/false, "0"/"1") into a bool and writes the bool back as 0/1.
    /// </summary>
    public class IntToBoolJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(bool) || objectType == typeof(bool?);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    // JSON null stays null for bool? and becomes false for a plain bool.
                    return objectType == typeof(bool?) ? null : (object)false;
                case JsonToken.Boolean:
                    return (bool)reader.Value;
                case JsonToken.Integer:
                    // Any non-zero integer counts as true, for example 2 or -1.
                    return Convert.ToInt64(reader.Value) != 0;
                case JsonToken.Float:
                    // A float is true unless it is exactly 0, so 0.0 gives false and 0.1 gives
                    // true.
                    return Convert.ToDouble(reader.Value) != 0;
                case JsonToken.String:
                    var text = ((string)reader.Value).Trim();
                    // Strings first try "true" or "false" in any letter case, then a whole number.
                    // Text such as "yes" or "" gives false.
                    if (bool.TryParse(text, out var flag)) return flag;
                    return long.TryParse(text, out var number) && number != 0;
                default:
                    // Arrays, objects and other tokens make deserialization fail.
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} for a bool value");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is null)
            {
                writer.WriteNull();
                return;
            }
            // Writes 1 or 0 rather than true or false, so a value read through this converter is
            // written back in numeric form.
            writer.WriteValue((bool)value ? 1 : 0);
        }
    }
}
