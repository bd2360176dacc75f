/*
 * Wraps a Hydra collection reply whose hydra:member array holds the cashback page blocks.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelnoZa.Models.DTO
{
    public class CashbackPageItemsResponse
    {
        [JsonProperty("hydra:member")]
        public List<CashbackPageItemDto> Items { get; set; }
    }
}
