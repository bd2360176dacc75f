/*
 * Reads collections of T from either a JSON array or an object keyed by arbitrary names, keeping
 * only the object's values. Writing always produces a JSON array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelnoZa.Converters.JsonConverters
{
    /// <summary>
    /// Reads a JSON array, or an object whose property values are the items, into a List of T.
    /// </summary>
    public class ObjectToListConverter<T> : JsonConverter
    {
        /// <summary>
        /// Applies to any type assignable to IEnumerable&lt;T&gt;. Reading always yields a
        /// List&lt;T&gt;, which fits properties typed List&lt;T&gt;, IList&lt;T&gt; or
        /// IEnumerable&lt;T&gt;.
        /// </summary>
        public override bool CanConvert(Type objectType) => typeof(IEnumerable<T>).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            switch (token.Type)
            {
                case JTokenType.Null:
                    // A JSON null gives null, not an empty list.
                    return null;
                case JTokenType.Array:
                    // The array is read with the same serializer, so its settings and converters
                    // apply to each item.
                    return token.ToObject<List<T>>(serializer);
                case JTokenType.Object:
                    var list = new List<T>();
                    // For an object such as {"a":{...},"b":{...}}, the property names are dropped
                    // and the values are added in document order.
                    foreach (var property in ((JObject)token).Properties())
                    {
                        list.Add(property.Value.ToObject<T>(serializer));
                    }
                    return list;
                default:
                    // Strings, numbers and other scalars make deserialization fail.
                    throw new JsonSerializationException($"Unexpected token {token.Type} for a list of {typeof(T).Name}");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            // A null value is written as an empty array [] rather than null.
            foreach (var item in (IEnumerable<T>)value ?? Array.Empty<T>())
            {
                serializer.Serialize(writer, item);
            }
            writer.WriteEndArray();
        }
    }
}
