/*
 * Holds a user's cashback figures from JSON and keeps Used capped at Limit. Setting either of
 * those two raises a change for IsValid, so bound views refresh the validity flag.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace TelnoZa.Models
{
    public class Cashback: BaseModel
    {
        private decimal _used;
        private decimal _accrualFunds;
        private decimal _limit;
        private decimal _total;
        private decimal _available;
        private decimal _unavailable;

        [JsonProperty(PropertyName = "used")]
        public decimal Used 
        {
            get => _used;
            // Clamp: with Limit 100, setting 150 stores 100, while 80 stores 80. The cap uses
            // Limit as it stands at that moment, so Limit must be set before Used for a new limit
            // to apply.
            set => SetProperty(ref _used, value <= Limit ? value : Limit);
        }

        [JsonProperty(PropertyName = "accrualFunds")]
        public decimal AccrualFunds
        {
            get => _accrualFunds;
            set => SetProperty(ref _accrualFunds, value);
        }

        [JsonProperty(PropertyName = "limit")]
        public decimal Limit 
        {
            get => _limit;
            set => SetProperty(ref _limit, value);
        }

        [JsonProperty(PropertyName = "total")]
        public decimal Total 
        {
            get => _total;
            set => SetProperty(ref _total, value);
        }

        [JsonProperty(PropertyName = "available")]
        public decimal Available
        {
            get=> _available;
            set => SetProperty(ref _available, value);
        }

        /// <summary>
        /// False when Limit is 0 or negative, even if Used is 0.
        /// </summary>
        public bool IsValid => Used <= Limit && Limit > decimal.Zero;

        [JsonProperty(PropertyName = "unavailable")]
        public decimal Unavailable
        {
            get=> _unavailable;
            set => SetProperty(ref _unavailable, value);
        }

        /// <summary>
        /// IsValid is computed, so its change has to be announced by hand whenever one of its
        /// inputs changes.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            switch (args.PropertyName)
            {
                case "Limit":
                case "Used":
                    RaisePropertyChanged(nameof(IsValid));
                    break;
            }

        }
    }
}
