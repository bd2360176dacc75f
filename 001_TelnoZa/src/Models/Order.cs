/*
 * Models of an order and its checkout parts as the back end returns them: the payment with the
 * gateway's captured fields, the shipment and its address, shipping and payment methods, promo
 * codes and an active flag. Order, ShippingMethod and PaymentMethod derive from BaseHydraModel.
 * Payment, ShowCardInfo and IsSelected are stored through the base class's SetProperty, unlike the
 * plain auto-properties around them. JsonIgnore marks client-side state that the serializer
 * neither reads nor writes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelnoZa.Models
{
    public class Order : BaseHydraModel
    {
        private bool _showCardInfo;
        private Payment _payment;

        public string Number { get; set; }

        public DateTime CreatedAt { get; set; }

        public double ItemsTotal { get; set; }

        public double Total { get; set; }

        public OrderStatus State { get; set; }

        public List<CartItem> Items { get; set; }

        public Payment Payment
        {
            get => _payment;
            set => SetProperty(ref _payment, value);
        }

        public Shipment Shipment { get; set; }

        public ShippingAddress ShippingAddress { get; set; }

        public Cashback Cashback { get; set; }

        public string TokenValue { get; set; }

        /// <summary>
        /// Screen-side flag only: JsonIgnore keeps it out of the JSON in both directions, so it is
        /// false on every order read from the back end until code sets it.
        /// </summary>
        [JsonIgnore]
        public bool ShowCardInfo
        {
            get => _showCardInfo;
            set => SetProperty(ref _showCardInfo, value);
        }
    }

    public class Payment
    {
        public string Id { get; set; }

        public Gateway Gateway { get; set; }

        public double Paid { get; set; }

        public string MethodName { get; set; }

        /// <summary>
        /// Holds what the gateway returned for the payment: a form URL, a return URL, and the Data
        /// and Signature fields.
        /// </summary>
        public CapturedDetails CapturedDetails { get; set; }
    }

    public class CapturedDetails
    {
        public string Url { get; set; }

        public string ReturnUrl { get; set; }

        public CapturedFields Fields { get; set; }
    }

    public class CapturedFields
    {
        public string Data { get; set; }

        public string Signature { get; set; }
    }

    public class ShippingAddress
    {
        public string City { get; set; }

        public string Warehouse { get; set; }

        public string Type { get; set; }

        public string Street { get; set; }

        public string House { get; set; }

        public string Apartment { get; set; }

        public string WarehouseName { get; set; }
    }

    public class ShippingMethod : BaseHydraModel
    {
        private bool _isSelected;

        public string Name { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        public DeliveryService DeliveryService { get; set; }

        public List<PaymentMethod> PaymentMethods { get; set; }

        public double FreeSum { get; set; }

        public bool ShowFreeSumInfo { get; set; }

        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }

    public class PaymentMethod : BaseHydraModel
    {
        public string Name { get; set; }

        public string NameAddition { get; set; }

        /// <summary>
        /// Filled on the client rather than read from JSON, so it stays null unless code sets it.
        /// </summary>
        [JsonIgnore]
        public string ConfirmButtonTranslationKey { get; set; }
    }

    public class Promo
    {
        public string PromoId { get; set; }

        public string PromoCode { get; set; }
    }

    public class ActiveResponse
    {
        public int Active { get; set; }
    }
}
