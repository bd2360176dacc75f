/*
 * Bindable product variant read from a JSON API reply: its options, shop availability, prices and
 * stock counts. Size and Color are looked up from Options, and AvailableItemsCount and Discount
 * are derived from other fields. The product field may arrive as a nested object or as a Hydra id
 * string, and the ApiProduct setter turns it into Product or ProductId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelnoZa.Extentions;

namespace TelnoZa.Models
{
    public class Variant : BaseModel
    {
        private List<string> _shops;
        private List<Option> _options;
        private double _price;
        private double _originalPrice;
        private bool _priceReduced;
        private bool _available;
        private int _onHand;
        private int _onHold;
        private object _apiProduct;
        private Product _product;
        private string _productId;

        /// <summary>
        /// Returns the Value of the first option whose Attribute contains the value "size". The
        /// result is null when Options is null or when no option matches.
        /// </summary>
        [JsonIgnore]
        public string Size => Options?.FirstOrDefault(x => x.Attribute.ContainsValue("size"))?.Value;

        [JsonIgnore]
        public string Color => Options?.FirstOrDefault(x => x.Attribute.ContainsValue("color"))?.Value;

        [JsonProperty(PropertyName = "availabilityInShops")]
        public List<string> Shops
        {
            get => _shops;
            set => SetProperty(ref _shops, value);
        }

        [JsonProperty(PropertyName = "options")]
        public List<Option> Options
        {
            get => _options;
            set => SetProperty(ref _options, value);
        }

        [JsonProperty(PropertyName = "price")]
        public double Price
        {
            get => _price;
            set => SetProperty(ref _price, value);
        }

        [JsonProperty(PropertyName = "originalPrice")]
        public double OriginalPrice
        {
            get => _originalPrice;
            set => SetProperty(ref _originalPrice, value);
        }

        [JsonProperty(PropertyName = "priceReduced")]
        public bool PriceReduced
        {
            get => _priceReduced;
            set => SetProperty(ref _priceReduced, value);
        }

        [JsonProperty(PropertyName = "available")]
        public bool Available
        {
            get => _available;
            set => SetProperty(ref _available, value);
        }

        [JsonProperty(PropertyName = "onHand")]
        public int OnHand
        {
            get => _onHand;
            set => SetProperty(ref _onHand, value);
        }

        [JsonProperty(PropertyName = "onHold")]
        public int OnHold
        {
            get => _onHold;
            set => SetProperty(ref _onHold, value);
        }

        /// <summary>
        /// Free stock is on-hand minus on-hold, floored at zero: OnHand 5 with OnHold 7 gives 0,
        /// not -2. No change is raised for it when those counts change.
        /// </summary>
        public int AvailableItemsCount => Math.Max(OnHand - OnHold, 0);

        [JsonProperty(PropertyName = "product")]
        public object ApiProduct
        {
            get => _apiProduct;
            // A JObject is converted into a full Product. A string is taken as a Hydra id and
            // reduced to a plain id by GetIdFromHydra. Any other value, null included, leaves
            // Product and ProductId as they were.
            set => SetProperty(ref _apiProduct, value, () =>
            {
                if (value is JObject o)
                    Product = o.ToObject<Product>();
                else if (value is string hydraId)
                    ProductId = hydraId.GetIdFromHydra();
            });
        }

        [JsonIgnore]
        public Product Product
        {
            get => _product;
            set => SetProperty(ref _product, value);
        }

        // Helper property for easy matching between Api responses and views
        [JsonIgnore]
        public string ProductId
        {
            get => _productId;
            set => SetProperty(ref _productId, value);
        }

        [JsonIgnore]
        public int Discount => (int)(Price / OriginalPrice * 100.0);

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Discount has no backing field, so this is what tells bindings to read it again after
            // either price changes.
            base.OnPropertyChanged(args);
            switch (args.PropertyName)
            {
                case nameof(OriginalPrice):
                case nameof(Price):
                    RaisePropertyChanged(nameof(Discount));
                    break;

                default:
                    break;
            }
        }
    }
}
