/*
 * JSON shape of one cashback page block: a margin string and its ordered list of paragraphs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelnoZa.Models.DTO
{
    public class CashbackPageItemDto
    {
        [JsonProperty("margin")]
        public string Margin { get; set; }

        [JsonProperty("items")]
        public List<CashbackPageItemParagraphDto> Items { get; set; }
    }
}
