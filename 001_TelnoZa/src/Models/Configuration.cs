/*
 * Holds the app configuration fetched as JSON. It covers contact phones and support hours, the ids
 * and labels of payment and shipping methods, version numbers, sharing links and the delivery
 * discount threshold. It is a plain DTO with no change notifications; SupportHours picks the
 * localized hours at read time.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TelnoZa.Localization;

namespace TelnoZa.Models
{
    public class Configuration
    {
        [JsonProperty(PropertyName = "contacts_phones")]
        public List<string> ContactPhones { get; set; }

        [JsonProperty(PropertyName = "contacts_working_hours_ua")]
        public string SupportHoursUa { get; set; }

        [JsonProperty(PropertyName = "contacts_working_hours_en")]
        public string SupportHoursEn { get; set; }

        /// <summary>
        /// Uses the two-letter language, so "en-US" and "en-GB" both select SupportHoursEn, while
        /// every other language gets SupportHoursUa.
        /// </summary>
        public string SupportHours => LocalizationResource.Culture.TwoLetterISOLanguageName.ToLower() == "en" ? SupportHoursEn : SupportHoursUa;

        /// <summary>
        /// JSON names in this class must match the payload exactly as written, so keep each string
        /// unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "offer_agreeement")]
        public string OfferAgreementUrl { get; set; }

        //additional info
        [JsonProperty(PropertyName = "payment_methods")]
        public List<string> PaymentMethods { get; set; }

        [JsonProperty(PropertyName = "shipping_methods")]
        public List<string> ShippingMethods { get; set; }

        /// <summary>
        /// A public field rather than a property; Newtonsoft still fills it through the attribute.
        /// </summary>
        [JsonProperty(PropertyName = "payement_method_labels")]
        public Dictionary<string, string> PaymentMethodLabels;

        [JsonProperty(PropertyName = "shipping_method_np")]
        public string ShipNewPostId { get; set; }

        [JsonProperty(PropertyName = "shipping_method_shop")]
        public string ShipShopId { get; set; }

        [JsonProperty(PropertyName = "shipping_method_courier")]
        public string ShipCourierId { get; set; }

		[JsonProperty(PropertyName = "minore_version")]
		public double MinorVersion { get; set; }

		[JsonProperty(PropertyName = "major_version")]
		public double MajorVersion { get; set; }

		[JsonProperty(PropertyName = "app_icon")]
		public string AppIcon { get; set; }

        [JsonProperty(PropertyName = "config_version")]
        public string Version { get; set; } 
        
        [JsonProperty(PropertyName = "sale_sharing_url")]
        public string SaleSharingUrl { get; set; }

        [JsonProperty(PropertyName = "novelty_sharing_url")]
        public string NoveltySharingUrl { get; set; }

        /// <summary>
        /// Stays -1 when the payload omits the field, which is distinct from an explicit 0.
        /// </summary>
        [JsonProperty(PropertyName = "delivery_discount_threshold")]
        public int DeliveryDiscountThreshold { get; set; } = -1;
    }

}
