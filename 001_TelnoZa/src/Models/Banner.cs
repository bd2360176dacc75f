/*
 * JSON model of a banner as received from the API. Each lower-case key maps to one property, and
 * id and @id are inherited from BaseHydraModel.
 */
using System;
using Newtonsoft.Json;
using TelnoZa.Converters.JsonConverters;

namespace TelnoZa.Models
{
    public class Banner : BaseHydraModel
    {
        [JsonProperty(PropertyName = "link")]
        public string Link { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// The Content property is read from the key conten, so a payload key named content would
        /// not fill it.
        /// </summary>
        [JsonProperty(PropertyName = "conten")]
        public string Content { get; set; }
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }
        [JsonProperty(PropertyName = "tablet")]
        public string Tablet { get; set; }
        [JsonProperty(PropertyName = "app")]
        public string App { get; set; }
        [JsonProperty(PropertyName = "desktop")]
        public string Desktop { get; set; }
        [JsonProperty(PropertyName = "theme")]
        public string Theme { get; set; }
        [JsonProperty(PropertyName = "position")]
        public int Position { get; set; }
        [JsonProperty(PropertyName = "type")]
        public int Type { get; set; }

        /// <summary>
        /// The fast and enable keys go through IntToBoolJsonConverter to become booleans. IsSplash
        /// is the property bound to fast.
        /// </summary>
        [JsonProperty(PropertyName = "fast")]
        [JsonConverter(typeof(IntToBoolJsonConverter))]
        public bool IsSplash { get; set; }

        [JsonProperty(PropertyName = "enable")]
        [JsonConverter(typeof(IntToBoolJsonConverter))]
        public bool IsEnable { get; set; }
    }
}
