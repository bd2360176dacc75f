/*
 * Wraps the filter payload: a selected flag and a parameters object. FilterParametersConverter
 * reads the parameters into color, size and price filters, and price uses its own PriceFilter
 * type.
 */
using Newtonsoft.Json;
using TelnoZa.Converters.JsonConverters;

namespace TelnoZa.Models
{
    public class FiltersResponse
    {
        [JsonProperty("parameters")]
        [JsonConverter(typeof(FilterParametersConverter))]
        public FiltersResponseParameters Parameters { get; set; }

        [JsonProperty("selected")]
        public bool Selected { get; set; }

        public class FiltersResponseParameters
        {
            [JsonProperty("color")]
            public BaseFilter Color { get; set; }

            [JsonProperty("size")]
            public BaseFilter Size { get; set; }

            [JsonProperty("price")]
            public PriceFilter Price { get; set; }
        }
    }
}
