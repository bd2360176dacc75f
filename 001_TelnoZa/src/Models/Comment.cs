/*
 * Models a product comment read from JSON, with nested replies in Items and product details for
 * display. Several integer flags are read through IntToBoolJsonConverter. Likes, IsLiked, Expand
 * and Processing raise change notifications so like and expand actions update the view; the rest
 * are plain auto-properties. Computed members derive reply counts, a culture-dependent product
 * name and a date label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TelnoZa.Converters.JsonConverters;
using TelnoZa.Localization;

namespace TelnoZa.Models
{
    public class Comment: BaseHydraModel
    {
        private int _likes;
        private bool _isLiked;
        private bool _expand;
        private bool _processing;


        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("product")]
        public string Product { get; set; }

        [JsonProperty("enable")]
        [JsonConverter(typeof(IntToBoolJsonConverter))]
        public bool Enable { get; set; }

        [JsonProperty("parent")]
        public string Parent { get; set; }

        [JsonProperty("likes")]
        public int Likes
        {
            get => _likes;
            set => SetProperty(ref _likes, value);
        }

        /// <summary>
        /// Read from the JSON field "disabledLike" through the int-to-bool converter.
        /// </summary>
        [JsonProperty("disabledLike")]
        [JsonConverter(typeof(IntToBoolJsonConverter))]
        public bool IsLiked
        {
            get => _isLiked;
            set => SetProperty(ref _isLiked, value);
        }

        [JsonProperty("bought")]
        [JsonConverter(typeof(IntToBoolJsonConverter))]
        public bool Bought { get; set; }

        [JsonProperty("images")]
        public List<string> Images { get; set; }

        [JsonIgnore]
        public bool HasImages => Images?.Any() ?? false;

        [JsonProperty("items")]
        public List<Comment> Items { get; set; }

        /// <summary>
        /// A null Items list counts as zero replies rather than throwing.
        /// </summary>
        public int ReplyCount => Items?.Count ?? 0;

        public bool HasReplies => Items?.Any() ?? false;

        public bool Expand
        {
            get => _expand;
            set => SetProperty(ref _expand, value);
        }

        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("createdAt")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Compares the culture's full name, so only exactly "en" selects ProductNameEn; "en-US" or
        /// any other culture gets ProductNameUk.
        /// </summary>
        [JsonIgnore]
        public string ProductName => LocalizationResource.Culture.Name == "en" ? ProductNameEn: ProductNameUk;

        [JsonProperty("productNameUk")]
        public string ProductNameUk { get; set; }

        [JsonProperty("productNameEn")]
        public string ProductNameEn { get; set; }

        [JsonProperty("productImage")]
        public string ProductImage { get; set; }

        [JsonProperty("productPrice")]
        public double ProductPrice { get; set; }

        [JsonProperty("productOldPrice")]
        public double ProductOldPrice { get; set; }

        /// <summary>
        /// Zero or a negative value means there is no old price to show.
        /// </summary>
        public bool HasOldPrice => ProductOldPrice > 0;

        [JsonProperty("type")]
        public int Type { get; set; } 

        /// <summary>
        /// All three conditions must hold: Product and ProductImage are non-blank and Type equals
        /// 2. A blank image alone makes it false.
        /// </summary>
        public bool IsProductReply => !string.IsNullOrWhiteSpace(Product) && !string.IsNullOrWhiteSpace(ProductImage) && Type == 2;

        /// <summary>
        /// Two-digit day, full month name from LocalizationResource.Culture, four-digit year, two
        /// spaces, then hours and minutes on a 24-hour clock.
        /// </summary>
        [JsonIgnore]
        public string CreatedAtLabel => CreatedAt.ToString(@"dd MMMM yyyy  HH:mm", LocalizationResource.Culture);

        [JsonProperty("updatedAt")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Transient UI flag, ignored by JSON.
        /// </summary>
        [JsonIgnore]
        public bool Processing
        {
            get => _processing;
            set => SetProperty(ref _processing, value);
        } 
    }
}
