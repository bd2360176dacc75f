/*
 * Models one cart line. The identifiers, prices, quantity and used cashback are mapped from JSON,
 * while the Variant object and the Colors list are assigned by the app and never serialized.
 * IsEnough and IsSingleSize read through Variant, so they only give a real answer once Variant is
 * set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelnoZa.Models
{
    public class CartItem : BaseModel
    {
        private string _variantId;
        private string _id;
        double _totalPrice;
        double _unitPrice;
        int _quantity;
        double _cashbackUsed;
        Variant _variant;
        private List<Product> _colors;

        /// <summary>
        /// The JSON field "variant" holds an identifier string here, separate from the Variant
        /// object below.
        /// </summary>
        [JsonProperty(PropertyName = "variant")]
        public string VariantId
        {
            set
            {
                SetProperty(ref _variantId, value);
            }
            get
            {
                return _variantId;
            }
        }

        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            set
            {
                SetProperty(ref _id, value);
            }
            get
            {
                return _id;
            }
        }

        [JsonProperty("total")]
        public double TotalPrice
        {
            set
            {
                SetProperty(ref _totalPrice, value);
            }
            get
            {
                return _totalPrice;
            }
        }

        [JsonProperty(PropertyName = "unitPrice")]
        public double UnitPrice
        {
            set
            {
                SetProperty(ref _unitPrice, value);
            }
            get
            {
                return _unitPrice;
            }
        }

        [JsonProperty("quantity")]
        public int Quantity
        {
            set
            {
                SetProperty(ref _quantity, value);
            }
            get
            {
                return _quantity;
            }
        }

        [JsonProperty("cashbackUsed")]
        public double CashbackUsed
        {
            set
            {
                SetProperty(ref _cashbackUsed, value);
            }
            get
            {
                return _cashbackUsed;
            }
        }

        [JsonIgnore]
        public Variant Variant
        {
            set
            {
                SetProperty(ref _variant, value);
            }
            get
            {
                return _variant;
            }
        }

        /// <summary>
        /// This is a lifted comparison. When Variant is null the right side is null and the result
        /// is false, so a line with no loaded variant reads as not enough. With Quantity 3 and 2
        /// available it is also false.
        /// </summary>
        [JsonIgnore]
        public bool IsEnough => Quantity <= Variant?.AvailableItemsCount;

        /// <summary>
        /// True only when the product lists exactly one availability option; a null anywhere along
        /// the chain makes the comparison false.
        /// </summary>
        [JsonIgnore]
        public bool IsSingleSize => Variant?.Product?.AvailabilityOptions?.Count == 1;

        [JsonIgnore]
        public List<Product> Colors
        {
            get => _colors;
            set => SetProperty(ref _colors, value);
        }
    }
}
