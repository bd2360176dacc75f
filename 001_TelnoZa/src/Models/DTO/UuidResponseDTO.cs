/*
 * JSON reply shape carrying a uuid string and a success flag.
 */
using Newtonsoft.Json;

namespace TelnoZa.Models.DTO
{
    public class UuidResponseDTO
    {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("success")]
        public bool Success { get; set; }
    }
}
