/*
 * JSON shape of one paragraph in a cashback page block, read by Newtonsoft.Json through the mapped
 * key names.
 */
using Newtonsoft.Json;

namespace TelnoZa.Models.DTO
{
    public class CashbackPageItemParagraphDto
    {
        [JsonProperty("type")]
        public CashbackPageItemParagraphType Type { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        /// <summary>
        /// Colors, fonts and margins are kept as raw strings here and are not parsed into view
        /// values.
        /// </summary>
        [JsonProperty("textColor")]
        public string TextColor { get; set; }

        [JsonProperty("textFont")]
        public string TextFont { get; set; }

        [JsonProperty("textMargin")]
        public string TextMargin { get; set; }

        [JsonProperty("imageMargin")]
        public string ImageMargin { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
