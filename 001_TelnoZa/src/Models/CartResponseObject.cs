/*
 * Plain carrier for the id and token returned for a cart, with no change notification.
 */
using Newtonsoft.Json;

namespace TelnoZa.Models
{
    public class CartResponseObject
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }
    }
}
