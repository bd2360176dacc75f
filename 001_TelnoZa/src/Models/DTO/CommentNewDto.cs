/*
 * JSON body for a comment: author name, text, product and parent references, like count, image
 * list and user.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TelnoZa.Converters.JsonConverters;

namespace TelnoZa.Models.DTO
{
    public class CommentNewDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("product")]
        public string Product { get; set; }

        /// <summary>
        /// The enable field is read and written through IntToBoolJsonConverter instead of
        /// Newtonsoft's plain bool handling.
        /// </summary>
        [JsonProperty("enable")]
        [JsonConverter(typeof(IntToBoolJsonConverter))]
        public bool Enable { get; set; }

        [JsonProperty("parent")]
        public string Parent { get; set; }

        [JsonProperty("likes")]
        public int Likes { get; set; }

        [JsonProperty("images")]
        public List<string> Images { get; set; }

        [JsonProperty("user")]
        public string User { get; set; }
    }
}
