/*
 * Holds the state of an order being checked out: totals, user, payment and shipping methods,
 * cashback and promo data. Where no attribute is given, JSON is mapped by property name. Two
 * display strings, TotalLabel and PromoDiscountCheckoutLabel, are computed from ItemsTotalPromo
 * and PromoDiscount. Their setters pass a callback that raises the label's change, so bound text
 * follows the number, while the other totals notify only themselves.
 */
using Newtonsoft.Json;
using TelnoZa.Localization;

namespace TelnoZa.Models
{
    public class Checkout : BaseHydraModel
    {
        private string _state;
        private double _itemsTotal;
        private double _itemsTotalPromo;
        private double _adjastmentsTotal;
        private double _total;
        private string _additionalInformation;
        private User _user;
        private PaymentMethod _paymentMethod;
        private ShippingMethod _shippingMethod;
        private double _version;
        private Cashback _cashback;
        private double _promoDiscount;
        private string _promo;

        /// <summary>
        /// Properties without JsonProperty are matched by Newtonsoft against JSON names
        /// case-insensitively when reading, so State reads a "state" field.
        /// </summary>
        public string State
        {
            set
            {
                SetProperty(ref _state, value);
            }
            get
            {
                return _state;
            }
        }

        public double ItemsTotal
        {
            set
            {
                SetProperty(ref _itemsTotal, value);
            }
            get
            {
                return _itemsTotal;
            }
        }

        public double ItemsTotalPromo
        {
            set
            {
                // Passes a callback to SetProperty that raises TotalLabel's change; without it,
                // bindings would keep showing the old amount.
                SetProperty(ref _itemsTotalPromo, value, () => RaisePropertyChanged(nameof(TotalLabel)));
            }
            get
            {
                return _itemsTotalPromo;
            }
        }

        /// <summary>
        /// Two decimals in the current culture, then the currency text from resources. For example,
        /// 1234.5 becomes "1234.50" followed by that text, with a comma separator in cultures that
        /// use one. Ignored by JSON since it is derived.
        /// </summary>
        [JsonIgnore]
        public string TotalLabel => $"{ItemsTotalPromo:F2} {LocalizationResource.CheckOut_UAH}";

        /// <summary>
        /// Not attributed, so its JSON name follows the property name exactly as spelled.
        /// </summary>
        public double AdjastmentsTotal
        {
            set
            {
                SetProperty(ref _adjastmentsTotal, value);
            }
            get
            {
                return _adjastmentsTotal;
            }
        }

        public double Total
        {
            set
            {
                SetProperty(ref _total, value);
            }
            get
            {
                return _total;
            }
        }

        public string AdditionalInformation
        {
            set
            {
                SetProperty(ref _additionalInformation, value);
            }
            get
            {
                return _additionalInformation;
            }
        }

        public User User
        {
            set
            {
                SetProperty(ref _user, value);
            }
            get
            {
                return _user;
            }
        }

        public PaymentMethod PaymentMethod
        {
            set
            {
                SetProperty(ref _paymentMethod, value);
            }
            get
            {
                return _paymentMethod;
            }
        }

        public ShippingMethod ShippingMethod
        {
            set
            {
                SetProperty(ref _shippingMethod, value);
            }
            get
            {
                return _shippingMethod;
            }
        }

        public double Version
        {
            set
            {
                SetProperty(ref _version, value);
            }
            get
            {
                return _version;
            }
        }

        public Cashback Cashback
        {
            set 
            {
                SetProperty(ref _cashback, value);
            }
            get 
            {
                return _cashback;
            }
        }

        [JsonProperty(PropertyName = "promoDiscount")]
        public double PromoDiscount
        {
            set
            {
                // Same pattern as ItemsTotalPromo: the callback raises
                // PromoDiscountCheckoutLabel's change.
                SetProperty(ref _promoDiscount, value, () => RaisePropertyChanged(nameof(PromoDiscountCheckoutLabel)));
            }
            get
            {
                return _promoDiscount;
            }
        }

        /// <summary>
        /// Formatted like TotalLabel, with two decimals plus the currency text; 50 gives "50.00"
        /// and that text.
        /// </summary>
        [JsonIgnore]
        public string PromoDiscountCheckoutLabel => $"{PromoDiscount:F2} {LocalizationResource.CheckOut_UAH}";

        [JsonProperty(PropertyName = "promo")]
        public string Promo
        {
            set
            {
                SetProperty(ref _promo, value);
            }
            get
            {
                return _promo;
            }
        }
    }
}
