/*
 * A catalog product as read from JSON, with its prices, availability, media, labels and variants.
 * GetColors and GetSizes narrow Variants to the choices that fit a picked variant, so a view can
 * offer only the colors of the chosen size, or the sizes of the chosen color.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace TelnoZa.Models
{
    public class Product : BaseModel
    {
        private bool _isInWishlist;
        private string _color;
        private List<Variant> _variants;

        [JsonProperty("@id")]
        public string HydraProductId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public double Price { get; set; }

        public double OriginalPrice { get; set; }

        public double FullPrice { get; set; }

        public bool PriceReduced { get; set; }

        public bool Available { get; set; }

        /// <summary>
        /// Starts as an empty dictionary, so it is not null when the answer leaves it out.
        /// </summary>
        public Dictionary<string, int> AvailabilityOptions { get; set; } = new Dictionary<string, int>();

        public List<string> AvailableSizesList { get; set; }

        public string AvailableSizesString { get; set; }

        public Media MainPic { get; set; }

        public IEnumerable<Media> Media { get; set; }

        public ProductLabel SaleLabel { get; set; }

        public string PromoLabel { get; set; }

        public int CommentCount { get; set; }

        public double CashbackAmount { get; set; }

        public string CashbackAmountLabel { get; set; }

        public string PublicUrl { get; set; }

        public string CategoryPath { get; set; }

        public List<Variant> Variants
        {
            get => _variants;
            set => SetProperty(ref _variants, value);
        }

        public string Color
        {
            get => _color;
            set => SetProperty(ref _color, value);
        }

        [JsonIgnore]
        public bool IsInWishlist
        {
            get => _isInWishlist;
            set => SetProperty(ref _isInWishlist, value);
        }

        /// <summary>
        /// Example: the variants (S,red), (S,blue), (S,red), (M,green) with a picked size S give
        /// one red and one blue variant, the first of each color. A null variant matches only
        /// variants whose Size is null, and a null Variants list gives an empty list.
        /// </summary>
        public List<Variant> GetColors(Variant variant) =>
            Variants?.Where(x => x.Size == variant?.Size).GroupBy(x => x.Color).Select(x => x.First()).ToList() ?? new List<Variant>();

        public List<Variant> GetSizes(Variant variant) =>
            Variants?.Where(x => x.Color == variant?.Color).GroupBy(x => x.Size).Select(x => x.First()).ToList() ?? new List<Variant>();
    }

    public class ProductLabel
    {
        public string Name { get; set; }
    }
}
