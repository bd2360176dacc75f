/*
 * Pairs a user id with a comment id under the JSON keys user and comment.
 */
using Newtonsoft.Json;

namespace TelnoZa.Models.DTO
{
    public class LikeCommentDTO
    {
        [JsonProperty("user")]
        public string UserId { get; set; }

        [JsonProperty("comment")]
        public string CommentId { get; set; }
    }
}
