using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelnoZa.Models;

namespace TelnoZa.Converters.JsonConverters
{
    /// <summary>
    /// Reads the "parameters" of the filters answer: an object with color, size and price,
    /// or an empty array when the category has no filters. A price range that the answer leaves unset starts at its bounds.
    /// </summary>
    public class FilterParametersConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(FiltersResponse.FiltersResponseParameters);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            var parameters = new FiltersResponse.FiltersResponseParameters();
            if (token.Type != JTokenType.Object)
            {
                return parameters;
            }
            serializer.Populate(token.CreateReader(), parameters);
            if (parameters.Price is PriceFilter price && price.UpperValue == 0)
            {
                price.LowerValue = price.Min;
                price.UpperValue = price.Max;
            }
            return parameters;
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }
}
