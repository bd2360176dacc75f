/*
 * Cart, checkout and order operations. These cover building, editing and merging the cart, promo
 * and cashback at checkout, shipping methods, cities, shops, warehouses and costs, payment
 * capture, and order creation and lookup.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using TelnoZa.Models;

namespace TelnoZa.Contracts
{
    public interface IOrderService
    {
        string CartToken { get; }

        Task<Cart> GetDetailedCartAsync();
        Task<CartResponseObject> CreateCartAsync();
        /// <summary>
        /// Unless passed explicitly, caller is filled by CallerMemberName with the calling member's
        /// name; count defaults to 1 and trackEvent to false.
        /// </summary>
        Task AddToCartAsync(string itemId, int count = 1, bool trackEvent = false, [CallerMemberName] string caller = "");
        Task OneClickOrderAsync(string variantId, string phone);
        Task ChangeCartItemVariantAsync(string itemId, string variantId, int count);
        Task ChangeCartItemQuantityAsync(string itemId, int count);
        Task DeleteCartItemAsync(string itemId, bool trackEvent = false);
        Task<string> MergeCartsAsync(string oldCartToken);
        Task<bool> ValidateCartAsync();
        /// <summary>
        /// promo is optional; if it is left out, the checkout is requested with a null promo.
        /// </summary>
        Task<Checkout> GetCheckoutAsync(string promo = null);
        Task<Checkout> UpdateCashbackAsync(decimal amount, double version);
        Task<Payment> CapturePaymentAsync(string paymentId);
        Task<ActiveResponse> CalculatePromo(Promo promo);
        Task<List<ShippingMethod>> GetShippingMethodsAsync();
        Task<List<City>> GetCitiesAsync(string deliveryMethodId);
        Task<List<City>> GetShopCitiesAsync(string deliveryMethodId, CancellationToken cancellationToken = default);
        /// <summary>
        /// Unlike its siblings, this method names its cancellation parameter token rather than
        /// cancellationToken, so named arguments must use that name.
        /// </summary>
        Task<List<Warehouse>> GetShopsInCityAsync(string cityId, CancellationToken token = default);
        Task<List<Warehouse>> GetWarehousesAsync(string cityId);
        Task<int> CalculateShippingCostAsync(string shippingMethodId, string cityId);
        Task<Order> GetOrderAsync(string orderId, string specificTokenValue = null);
        Task<List<Order>> GetOrdersAsync();
        Task<Order> CreateOrderAsync(User user, string paymentMethodId, ShippingAddress shippingAddress, string shippingMethodHydraId, string additionalInfo);
    }
}
