/*
 * Describes an info line from the server, with per-locale translations held in InfoLineTranslate.
 * Properties without attributes are matched by name, and the enable field goes through
 * IntToBoolJsonConverter into IsEnable. Both classes are plain data holders with no change
 * notifications.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TelnoZa.Converters.JsonConverters;

namespace TelnoZa.Models
{
    public class InfoLine : BaseHydraModel
    {
        public string Name { get; set; }

        public string InternalName { get; set; }

        public string Content { get; set; }

        public string Link { get; set; }

        [JsonConverter(typeof(IntToBoolJsonConverter))]
        [JsonProperty("enable")]
        public bool IsEnable { set; get; }

        public int Position { get; set; }

        public int Type{ set; get; }

        public List<InfoLineTranslate> Translations { get; set; }
    }

    public class InfoLineTranslate
    {
        public string Name { get; set; }

        public string InternalName { get; set; }

        public string Content { get; set; }

        public string Locale { set; get; }
    }
}
