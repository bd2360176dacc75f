using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TelnoZa.Converters.JsonConverters
{
    /// <summary>
    /// Reads an enum from its name or number and falls back to the enum's default (unknown) for any other value.
    /// </summary>
    public class PaymentMethodTolerantConvert : StringEnumConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            try
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return Nullable.GetUnderlyingType(objectType) != null ? null : Activator.CreateInstance(enumType);
                }
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonSerializationException)
            {
                return Activator.CreateInstance(enumType);
            }
        }
    }
}
