/*
 * Manages a shopping cart, checkout and orders against a remote order API. The cart is identified
 * by a token that is kept in memory and persisted in device Preferences. Most calls take the
 * headers from BaseAPI, add that token as a header, and derive the cart id in the URL from the
 * same token. Mutating methods first read the current cart or checkout version, send the change,
 * and then poll until the version differs. Failed cart reads with 401, 403 or 404 create a new
 * cart. CreateOrderAsync chains a checkout update, confirmation, order read and order post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelnoZa.Contracts;
using TelnoZa.Exceptions;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Essentials;

namespace TelnoZa.Services
{
    /// <summary>
    /// The only mutable instance state is CartToken; the injected services are fixed after
    /// construction.
    /// </summary>
    public class OrderService : IOrderService
    {
        /// <summary>
        /// Request header that carries the cart token. Cart, checkout, payment and order-read calls
        /// attach it, while cart creation, order posting, order lists, one-click orders and city or
        /// warehouse lookups do not.
        /// </summary>
        private const string CartTokenHeader = "X-ORDER-TOKEN";
        /// <summary>
        /// Base for the cart, checkout, payment, order and delivery endpoints. Paths are
        /// concatenated directly after it, so it must keep its trailing slash.
        /// </summary>
        private const string OrderApiRoot = "https://shop.example/_order/";
        /// <summary>
        /// Base used only by OneClickOrderAsync.
        /// </summary>
        private const string CommonApiRoot = "https://shop.example/_common/";
        /// <summary>
        /// Preferences key under which the cart token survives app restarts. It is read once in the
        /// constructor and written by CreateCartAsync and AssignCustomerAsync.
        /// </summary>
        private const string CartTokenKey = "CartToken";
        /// <summary>
        /// Number of polling attempts in both wait loops. Each unsuccessful attempt is followed by
        /// a 100 ms delay, so a wait sleeps at most about one second plus request time.
        /// </summary>
        private const int HydraRepeatCount = 10;
        /// <summary>
        /// Substring searched for in a failed cashback response's error text to detect that the
        /// requested amount exceeds the limit.
        /// </summary>
        private const string CashbackLimitExceedingTag = "amount";

        /// <summary>
        /// Sends every request and supplies the base header set that each call extends with the
        /// cart token.
        /// </summary>
        private readonly IBaseAPI BaseAPI;
        /// <summary>
        /// Provides the signed-in user for CreateCartAsync, the authorization flag for
        /// UpdateCashbackAsync and the user id for GetOrdersAsync.
        /// </summary>
        private readonly IProfileService ProfileService;
        private readonly IProductsService ProductsService;
        /// <summary>
        /// Provides the shipping and payment allow-lists and the payment labels used by
        /// GetShippingMethodsAsync.
        /// </summary>
        private readonly IConfigService _configService;
        private readonly ILogService _logService;

        /// <summary>
        /// Starts from the persisted value, or empty when none is stored. CreateCartAsync and
        /// AssignCustomerAsync replace it, and it is cleared in memory when the auth token becomes
        /// empty.
        /// </summary>
        public string CartToken { get; private set; }

        /// <summary>
        /// Recomputed on every access from the current CartToken, so it always follows the latest
        /// token; it is null when CartToken is null.
        /// </summary>
        private string CartId => CartToken?.GetIdFromToken();
        private string Lang => LocalizationResource.Culture.TwoLetterISOLanguageName;

        /// <summary>
        /// Restores the persisted cart token and subscribes to auth token changes. authService is
        /// not stored; the subscription is its only use.
        /// </summary>
        public OrderService(
            IBaseAPI baseAPI,
            IProfileService profileService,
            IProductsService productsService,
            IAuthService authService,
            IConfigService configService,
            ILogService logService)
        {
            BaseAPI = baseAPI;
            // Preferences.Get returns the empty-string default when nothing was stored, so
            // CartToken is never null right after construction.
            CartToken = Preferences.Get(CartTokenKey, string.Empty);
            ProfileService = profileService;
            ProductsService = productsService;
            _configService = configService;
            _logService = logService;
            authService.TokenChanged += AuthService_TokenChanged;
        }

        /// <summary>
        /// Reacts only to logout, meaning an empty or null auth token, and clears the in-memory
        /// token alone. The value in Preferences stays until CreateCartAsync or AssignCustomerAsync
        /// overwrites it, and a non-empty new auth token leaves CartToken as it is.
        /// </summary>
        private void AuthService_TokenChanged(object sender, TokenChangedEventArgs e)
        {
            if (e.Token.IsNullOrEmpty())
            {
                CartToken = string.Empty;
            }
        }

        /// <summary>
        /// Reads the cart, then fills the items' Variant from ProductsService with one batched
        /// request for all variant ids. An empty cart is returned without calling the products
        /// service.
        /// </summary>
        public async Task<Cart> GetDetailedCartAsync()
        {
            try
            {
                var cart = await GetCartAsync(true).ConfigureAwait(false);

                var cartItems = cart.Items;

                if (cartItems.Count == 0) return cart;

                // Duplicate variant ids are passed through as they are; for example, items with
                // variants v1, v2, v1 request [v1, v2, v1].
                var itemsIds = cartItems.Select(x => x.VariantId);

                var variants = await ProductsService
                    .GetVariantsByIdsAsync(itemsIds.ToList())
                    .ConfigureAwait(false);

                variants.ForEach(x =>
                {
                    // When several cart items share a VariantId, only the first receives the
                    // variant. Items with no returned variant keep whatever Variant they already
                    // had.
                    var item = cartItems.FirstOrDefault(y => y.VariantId == x.Id);
                    if (item == null) return;
                    item.Variant = x;
                });

                return cart;
            }
            catch (Exception e)
            {
                // The exception is logged at debug level and rethrown with throw, which keeps the
                // original stack trace; most methods below share this wrapper.
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Reads the current cart by CartToken and CartId. A failed response goes to
        /// OnGetCartFailureAsync, which may create a new cart and change CartToken before
        /// returning.
        /// </summary>
        private async Task<Cart> GetCartAsync(bool trackEvent = false, [CallerMemberName] string caller = "")
        {
            try
            {
                var headers = BaseAPI.GetHydraHeaders();
                // The header carries the token and the URL carries CartId, and both come from the
                // CartToken value at this moment.
                headers.Add(CartTokenHeader, CartToken);
                var result = await BaseAPI
                    .SendAsync<Cart>(OrderApiRoot + "carts/" + CartId,
                        RequestMethodType.GET, headers: headers)
                    .ConfigureAwait(false);

                if (!result.Succeed)
                {
                    return await OnGetCartFailureAsync(result).ConfigureAwait(false);
                }

                return result.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Reads a cart by an explicit token instead of CartToken, so it can see the pre-login cart
        /// in MergeCartsAsync and poll a given cart in the wait loop. Unlike GetCartAsync, a failed
        /// response throws APIResponseException instead of creating a new cart.
        /// </summary>
        private async Task<Cart> GetCartByTokenAsync(
            string cartToken, bool trackEvent = false, [CallerMemberName] string caller = "")
        {
            try
            {
                // Null or empty tokens raise ArgumentException before any request. Inside
                // WaitForUpdatedCartAsync this exception is swallowed, so an empty token uses up
                // all retries and then fails there.
                if (cartToken.IsNullOrEmpty()) throw new ArgumentException("Cart token cannot be empty");

                var id = cartToken.GetIdFromToken();

                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, cartToken);
                var result = await BaseAPI
                    .SendAsync<Cart>(OrderApiRoot + "carts/" + id,
                        RequestMethodType.GET, headers: headers)
                    .ConfigureAwait(false);

                ValidateResponse(result);

                return result.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Handles a failed cart read. Statuses 401, 403 and 404 are treated as a missing or
        /// inaccessible cart: a new cart is created and read again. Any other status throws
        /// APIResponseException. The re-read goes through GetCartAsync, so its own failures come
        /// back to this same method.
        /// </summary>
        private async Task<Cart> OnGetCartFailureAsync(IApiServiceResponse response)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                case HttpStatusCode.NotFound:
                    await CreateCartAsync().ConfigureAwait(false);

                    return await GetCartAsync().ConfigureAwait(false);
                default:
                    throw new APIResponseException(response);
            }
        }

        /// <summary>
        /// Creates a cart and makes it current: stores the token in memory and in Preferences,
        /// waits until the cart can be read, and attaches the signed-in user as customer if there
        /// is one. Returns the creation response, not the cart read afterwards.
        /// </summary>
        public async Task<CartResponseObject> CreateCartAsync()
        {
            try
            {
                var response = await BaseAPI.SendAsync<CartResponseObject>(
                        OrderApiRoot + "carts",
                        RequestMethodType.POST,
                        new { },
                        headers: BaseAPI.GetHydraHeaders()
                    )
                    .ConfigureAwait(false);

                ValidateResponse(response);

                // The -1 baseline lets the wait end at the first successful read unless a cart
                // reports exactly -1, in which case all attempts are used.
                double version = -1;

                CartToken = response.ResponseObject.Token;

                // The token is persisted before any further call, so a later failure in this
                // method still leaves the new token stored.
                Preferences.Set(CartTokenKey, CartToken);

                // The version read here becomes the baseline that AssignCustomerAsync waits to see
                // change.
                var cart = await WaitForUpdatedCartAsync(version, CartToken).ConfigureAwait(false);

                version = cart.Version;

                var user = await ProfileService.GetCurrentUserAsync().ConfigureAwait(false);

                // Without a signed-in user the new cart stays without a customer.
                if (user is not null)
                {
                    await AssignCustomerAsync(CartId, CartToken, user, version).ConfigureAwait(false);
                }

                return response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Adds a variant to the current cart. The cart is read first only to capture its version;
        /// the item is posted, then the method waits until the version changes so the caller's next
        /// read sees the addition.
        /// </summary>
        public async Task AddToCartAsync(
            string itemId, int count = 1, bool trackEvent = false, [CallerMemberName] string caller = "")
        {
            try
            {
                // Zero or negative counts become 1; for example, count -3 posts count 1.
                if (count < 1)
                {
                    count = 1;
                }

                // This read may create a new cart through OnGetCartFailureAsync. The headers are
                // built afterwards, so the item then goes into the new cart.
                var cart = await GetCartAsync().ConfigureAwait(false);

                var version = cart.Version;

                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);
                var response = await BaseAPI.SendAsync(
                        OrderApiRoot + "cart_items",
                        RequestMethodType.POST,
                        new { count, variant = itemId },
                        headers)
                    .ConfigureAwait(false);

                // Failure raises a plain Exception carrying the error text rather than
                // APIResponseException, so handlers for the latter will not catch it.
                if (!response.Succeed) throw new Exception(response.Errors);

                await WaitForUpdatedCartAsync(version, CartToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Sends a phone number and variant id to the common API as a standalone request. It sends
        /// no cart token and leaves the current cart untouched.
        /// </summary>
        public async Task OneClickOrderAsync(string variantId, string phone)
        {
            try
            {
                var response = await BaseAPI.SendAsync(
                        CommonApiRoot + "simple_order_requests",
                        RequestMethodType.POST,
                        new { phone, variant = variantId },
                        BaseAPI.GetHydraHeaders())
                    .ConfigureAwait(false);

                if (!response.Succeed) throw new APIResponseException(response);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Swaps a cart item for another variant by deleting itemId, a cart item id, and then
        /// adding variantId with count. The steps run one after another, so a failure after the
        /// delete leaves the cart without the item.
        /// </summary>
        public async Task ChangeCartItemVariantAsync(string itemId, string variantId, int count)
        {
            try
            {
                var cart = await GetCartAsync().ConfigureAwait(false);

                await DeleteCartItemAsync(itemId).ConfigureAwait(false);

                // DeleteCartItemAsync has already waited for a version change, so this wait
                // usually returns on its first read. Its result gives the baseline for the wait
                // after the add.
                var updCart = await WaitForUpdatedCartAsync(cart.Version, CartToken).ConfigureAwait(false);

                // AddToCartAsync turns a count below 1 into 1.
                await AddToCartAsync(variantId, count).ConfigureAwait(false);

                await WaitForUpdatedCartAsync(updCart.Version, CartToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Sets an item's quantity with a PUT and waits for the cart version to move past the value
        /// read before the update. Count is sent as given, without the clamp that AddToCartAsync
        /// applies.
        /// </summary>
        public async Task ChangeCartItemQuantityAsync(string itemId, int count)
        {
            try
            {
                var cart = await GetCartAsync().ConfigureAwait(false);

                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);
                var response = await BaseAPI
                    .SendAsync(OrderApiRoot + "cart_items/" + itemId,
                        RequestMethodType.PUT,
                        new { count },
                        headers)
                    .ConfigureAwait(false);

                ValidateResponse(response);

                await WaitForUpdatedCartAsync(cart.Version, CartToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Deletes one cart item by its cart item id and waits for the cart version to change.
        /// </summary>
        public async Task DeleteCartItemAsync(string itemId, bool trackEvent = false)
        {
            try
            {
                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);
                // The cart is read only to capture the version that the wait below compares
                // against.
                var cart = await GetCartAsync().ConfigureAwait(false);

                var response = await BaseAPI
                    .SendAsync(OrderApiRoot + "cart_items/" + itemId,
                        RequestMethodType.DELETE,
                        headers: headers)
                    .ConfigureAwait(false);

                ValidateResponse(response);

                await WaitForUpdatedCartAsync(cart.Version, CartToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Attaches a user to a cart as customer, sending the email and a user path built from the
        /// user id. It then waits for the cart version to move past the version passed in.
        /// </summary>
        private async Task AssignCustomerAsync(string cartId, string cartToken, User user, double version)
        {
            try
            {
                // The token becomes current and persisted before the request, so it stays current
                // even if the request fails.
                Preferences.Set(CartTokenKey, cartToken);
                CartToken = cartToken;

                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, cartToken);
                var response = await BaseAPI
                    .SendAsync(OrderApiRoot + "carts/" + cartId + "/customer",
                        RequestMethodType.PUT,
                        new
                        {
                            email = user.Email,
                            user = "/_user/users/" + user.Id
                        },
                        headers)
                    .ConfigureAwait(false);

                ValidateResponse(response);

                await WaitForUpdatedCartAsync(version, cartToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Moves the items of a pre-login cart into a new cart. Returns an empty string when there
        /// is no old cart or nothing was added, and a localized notice when items were added or
        /// merging hit a conflict. Any other failure returns the generic localized error; it never
        /// throws.
        /// </summary>
        public async Task<string> MergeCartsAsync(string oldCartToken)
        {
            var message = "";

            try
            {
                Cart oldCart = null;

                var isOldCartExist = oldCartToken.NotNullOrEmpty();

                if (isOldCartExist)
                {
                    // Read before CreateCartAsync, which replaces CartToken. The explicit caller
                    // string overrides the CallerMemberName value.
                    oldCart = await GetCartByTokenAsync(oldCartToken, true, "MergeCartsAsync GetUnauthorizedCart")
                        .ConfigureAwait(false);
                }

                // A fresh cart is created even when no old cart exists, and it is assigned to the
                // signed-in user if ProfileService reports one.
                await CreateCartAsync().ConfigureAwait(false);

                var newCart = await GetCartAsync(true, "MergeCartsAsync GetUserCart").ConfigureAwait(false);

                if (isOldCartExist)
                {
                    message = await MergeItemsAsync(oldCart, newCart).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                message = LocalizationResource.Error;
            }

            return message;
        }

        /// <summary>
        /// Merges by variant id. Old items whose variant is missing from the new cart are added;
        /// items present in both carts get the old cart's quantity. For example, old {A:2, B:1} and
        /// new {A:5, C:1} set A to 2, add B with 1, leave C alone and return Cart_MergeCarts. Any
        /// failure returns Cart_MergeConflict, possibly after some changes were already applied.
        /// </summary>
        private async Task<string> MergeItemsAsync(Cart oldCart, Cart newCart)
        {
            // A null old cart counts as empty, so nothing is added or changed.
            var oldItems = oldCart?.Items ?? new List<CartItem>();

            var newItems = newCart.Items;

            var addItems = oldItems.Where(x => newItems.All(y => x.VariantId != y.VariantId)).ToList();
            // Left lazy and evaluated once by the foreach below.
            var changeItems = newItems.Where(x => oldItems.Any(y => x.VariantId == y.VariantId));

            try
            {
                foreach (var item in changeItems)
                {
                    // Cannot be null, because changeItems holds only new items with a matching old
                    // variant. If the old cart lists the variant twice, the first one's quantity
                    // wins.
                    var count = oldItems.FirstOrDefault(x => x.VariantId == item.VariantId).Quantity;

                    // Quantity updates run one after another, and each waits for its own version
                    // change.
                    await ChangeCartItemQuantityAsync(item.Id, count);
                }

                var tasks = new List<Task>();

                foreach (var item in addItems)
                {
                    // Additions are started together and run concurrently; each reads the cart
                    // version, posts its item and waits on its own.
                    tasks.Add(AddToCartAsync(item.VariantId, item.Quantity));
                }

                await Task.WhenAll(tasks);

                // The notice reports additions only, so quantity changes alone return an empty
                // string.
                return addItems.Any() ? LocalizationResource.Cart_MergeCarts : string.Empty;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                return LocalizationResource.Cart_MergeConflict;
            }
        }

        /// <summary>
        /// Polls the cart by token until its version differs from oldVersion, for at most
        /// HydraRepeatCount attempts, and swallows read errors so they are retried. If some read
        /// succeeded but the version never changed, the last successful cart is returned without
        /// error. It throws only when every read failed.
        /// </summary>
        private async Task<Cart> WaitForUpdatedCartAsync(double oldVersion, string cartToken)
        {
            Cart updCart = null;
            var count = 0;

            while (count < HydraRepeatCount)
            {
                try
                {
                    updCart = await GetCartByTokenAsync(cartToken).ConfigureAwait(false);

                    if (updCart.Version != oldVersion)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                }

                // Reached after an unchanged version or a failed read; a changed version breaks
                // out before this delay.
                await Task.Delay(TimeSpan.FromMilliseconds(100));

                count++;
            }

            if (updCart == null)
            {
                throw new Exception("Failed to get updated cart");
            }

            return updCart;
        }

        /// <summary>
        /// Asks the server to validate the current cart and returns whether the response succeeded.
        /// An unsuccessful response yields false; only exceptions from the send itself are logged
        /// and rethrown.
        /// </summary>
        public async Task<bool> ValidateCartAsync()
        {
            try
            {
                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);
                var result = await BaseAPI.SendAsync(OrderApiRoot + "carts/" + CartId + "/validate",
                        RequestMethodType.PUT,
                        new { },
                        headers: headers)
                    .ConfigureAwait(false);

                return result.Succeed;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Reads the checkout for the current cart, optionally with a promo code. Every checkout
        /// poll also goes through here, so each poll writes a trace entry.
        /// </summary>
        public async Task<Checkout> GetCheckoutAsync(string promo = null)
        {
            try
            {
                _logService.Trace(nameof(OrderService), $"{nameof(GetCheckoutAsync)}({promo})");

                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);
                var path = $"{OrderApiRoot}checkouts/{CartId}";
                // Blank or whitespace promos add nothing; others are escaped, so "SALE 10" becomes
                // "?promo=SALE%2010".
                path += string.IsNullOrWhiteSpace(promo) ? "" : $"?promo={Uri.EscapeDataString(promo)}";

                var result = await BaseAPI
                    .SendAsync<Checkout>(path, RequestMethodType.GET,
                        headers: headers)
                    .ConfigureAwait(false);

                // Failure raises a plain Exception carrying the error text.
                if (!result.Succeed) throw new Exception(result.Errors);

                return result.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Sends the customer, shipping address, customer note and payment and shipping method ids
        /// in one PUT. It returns the checkout once its version moves past the one read before the
        /// update.
        /// </summary>
        private async Task<Checkout> UpdateCheckoutAsync(User user, ShippingAddress address,
            string paymentMethodId,
            string shippingMethodId,
            string additionalInfo = "")
        {
            try
            {
                _logService.Trace(nameof(OrderService), $"{nameof(UpdateCheckoutAsync)}()");

                // Read first only to take the baseline version for the wait.
                var checkout = await GetCheckoutAsync().ConfigureAwait(false);
                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);
                var response = await BaseAPI
                    .SendAsync<Checkout>(
                        OrderApiRoot + "checkouts/" + CartId,
                        RequestMethodType.PUT,
                        new
                        {
                            customer = user,
                            shippingAddress = address,
                            customerNote = additionalInfo,
                            paymentMethod = paymentMethodId,
                            shippingMethod = shippingMethodId
                        },
                        headers: headers)
                    .ConfigureAwait(false);

                if (!response.Succeed) throw new APIResponseException(response);
                return await WaitForUpdatedCheckoutAsync(checkout.Version).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Confirms the current checkout and waits for its version to change. CreateOrderAsync
        /// calls it after UpdateCheckoutAsync, so the confirmation covers the data set there.
        /// </summary>
        private async Task ConfirmCheckoutAsync()
        {
            try
            {
                _logService.Trace(nameof(OrderService), $"{nameof(ConfirmCheckoutAsync)}()");

                var checkout = await GetCheckoutAsync().ConfigureAwait(false);

                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);
                var confirmResponse = await BaseAPI
                    .SendAsync(
                        OrderApiRoot + "checkouts/" + CartId + "/confirm",
                        RequestMethodType.PUT,
                        new { },
                        headers: headers)
                    .ConfigureAwait(false);

                if (!confirmResponse.Succeed) throw new APIResponseException(confirmResponse);

                await WaitForUpdatedCheckoutAsync(checkout.Version).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Polls the checkout until its version differs from oldVersion and returns that checkout.
        /// Unlike the cart wait, read errors propagate at once instead of being retried. Running
        /// out of attempts logs a warning and throws a localized try-later error, so an unchanged
        /// checkout is never returned.
        /// </summary>
        private async Task<Checkout> WaitForUpdatedCheckoutAsync(double oldVersion)
        {
            try
            {
                for (var i = 0; i < HydraRepeatCount; i++)
                {
                    var updCheckout = await GetCheckoutAsync().ConfigureAwait(false);

                    if (updCheckout.Version != oldVersion)
                    {
                        return updCheckout;
                    }

                    await Task.Delay(TimeSpan.FromMilliseconds(100)).ConfigureAwait(false);
                }

                var exception = new Exception(LocalizationResource.ErrorTryLater);
                _logService.Warn(this, $"Hydra rery count: {HydraRepeatCount}", exception);
                throw exception;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Sets the cashback amount on the current cart for a signed-in user. The caller supplies
        /// the baseline checkout version; if that version is older than the current one, the wait
        /// returns on its first read.
        /// </summary>
        public async Task<Checkout> UpdateCashbackAsync(decimal amount, double version)
        {
            try
            {
                // Checked locally before any request; unauthorized callers get
                // AuthorizationException.
                if (!ProfileService.IsAuthorized)
                {
                    throw new AuthorizationException("User is not registered");
                }

                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);
                var result = await BaseAPI.SendAsync(
                        OrderApiRoot + "carts/" + CartId + "/cashback",
                        RequestMethodType.PUT,
                        new { amount },
                        headers)
                    .ConfigureAwait(false);

                // When the error text contains the limit tag, it is replaced with the localized
                // limit message, so the APIResponseException thrown next carries user-facing text.
                // Null errors skip the check through the null-conditional compared to true.
                if (!result.Succeed && result.Errors?.Contains(CashbackLimitExceedingTag) == true)
                {
                    result.Errors = LocalizationResource.CheckOut_CashbackLimitMessage;
                }
                ValidateResponse(result);

                return await WaitForUpdatedCheckoutAsync(version).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Changes only the checkout's payment method through its own endpoint, using the
        /// snake_case body key payment_method, and waits for the checkout version to change.
        /// </summary>
        private async Task UpdatePaymentMethodAsync(string paymentMethodId)
        {
            try
            {
                var checkout = await GetCheckoutAsync().ConfigureAwait(false);

                var body = new
                {
                    payment_method = paymentMethodId
                };

                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);
                var response = await BaseAPI
                    .SendAsync(OrderApiRoot + "checkouts/" + CartId + "/payment_method",
                        RequestMethodType.PUT, body, headers: headers)
                    .ConfigureAwait(false);

                ValidateResponse(response);

                await WaitForUpdatedCheckoutAsync(checkout.Version).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Posts a capture request for a payment id and returns the payment from the response. It
        /// does not wait for any cart or checkout change.
        /// </summary>
        public async Task<Payment> CapturePaymentAsync(string paymentId)
        {
            try
            {
                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);
                var response = await BaseAPI
                    .SendAsync<Payment>(OrderApiRoot + "payments/" + paymentId + "/capture",
                        RequestMethodType.POST,
                        new { },
                        headers: headers)
                    .ConfigureAwait(false);

                if (!response.Succeed) throw new APIResponseException(response);

                return response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Posts a promo to the checkout's calculate endpoint and returns the result. It has no
        /// logging wrapper, and failures surface as PromoException carrying the promo and the
        /// response.
        /// </summary>
        public async Task<ActiveResponse> CalculatePromo(Promo promo)
        {
            var headers = BaseAPI.GetHydraHeaders();
            headers.Add(CartTokenHeader, CartToken);
            var response = await BaseAPI.SendAsync<ActiveResponse>(
                OrderApiRoot + "checkouts/" + CartId + "/calculate_promo",
                RequestMethodType.POST,
                promo, headers: headers).ConfigureAwait(false);
            if (!response.Succeed) throw new PromoException("Bad response", promo, response);
            return response.ResponseObject;
        }

        /// <summary>
        /// Loads the shipping methods for the current checkout together with the app configuration
        /// and keeps only what the configuration allows. For example, methods m1 (payments p1, p2)
        /// and m2, with configuration allowing shipping m1 and payment p2, yield only m1 with p2.
        /// </summary>
        public async Task<List<ShippingMethod>> GetShippingMethodsAsync()
        {
            try
            {
                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);

                // Both requests start before either is awaited, so they run concurrently.
                var configTask = _configService.GetConfigurationAsync();
                var responseTask = BaseAPI
                    .SendAsync<List<ShippingMethod>>(
                        OrderApiRoot + "checkouts/" + CartId + "/shipping_methods?only_new=1",
                        RequestMethodType.GET,
                        deserializeFunc: BaseAPI.DeserializeHydraMember<List<ShippingMethod>>,
                        headers: headers);

                await Task.WhenAll(configTask, responseTask);

                // Result does not block here, because WhenAll has already completed both tasks.
                var response = responseTask.Result;
                var config = configTask.Result;

                ValidateResponse(response);

                // Each payment method's ConfirmButtonTranslationKey becomes the Value of the first
                // label pair whose Key equals the method's Id. It gets the default value when no
                // pair matches, and null when config or its labels are null.
                response.ResponseObject?.ForEach(shipMethod =>
                {
                    shipMethod?.PaymentMethods?.ForEach(paymentMethod =>
                        paymentMethod.ConfirmButtonTranslationKey = config
                            ?.PaymentMethodLabels
                            ?.FirstOrDefault(pair => pair.Key == paymentMethod.Id)
                            .Value);
                });

                var filteredMethods = response.ResponseObject
                    .Where(method => config.ShippingMethods.Contains(method.Id))
                    .ToList();

                filteredMethods.ForEach(shipMethod =>
                {
                    // Runs after the label mapping above, so the kept methods keep their labels;
                    // payment methods are filtered separately for each shipping method.
                    shipMethod.PaymentMethods = shipMethod.PaymentMethods
                        .Where(x => config.PaymentMethods.Contains(x.Id)).ToList();
                });

                return filteredMethods;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Changes only the checkout's shipping method through its own endpoint, using the body key
        /// shipping_method, and waits for the checkout version to change.
        /// </summary>
        public async Task UpdateShippingMethodAsync(string shippingMethodId)
        {
            try
            {
                _logService.Trace(nameof(OrderService), $"{nameof(UpdateShippingMethodAsync)}()");

                var checkout = await GetCheckoutAsync().ConfigureAwait(false);

                var body = new
                {
                    shipping_method = shippingMethodId
                };

                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);
                var response = await BaseAPI
                    .SendAsync(OrderApiRoot + "checkouts/" + CartId + "/shipping_method",
                        RequestMethodType.PUT, body, headers: headers)
                    .ConfigureAwait(false);

                ValidateResponse(response);

                await WaitForUpdatedCheckoutAsync(checkout.Version).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Lists the cities of a delivery service, unwrapped by DeserializeHydraMember; no cart
        /// token is sent.
        /// </summary>
        public async Task<List<City>> GetCitiesAsync(string deliveryMethodId)
        {
            try
            {
                var response = await BaseAPI
                    .SendAsync<List<City>>(
                        OrderApiRoot + "delivery_services/" + deliveryMethodId + "/cities",
                        RequestMethodType.GET,
                        deserializeFunc: BaseAPI.DeserializeHydraMember<List<City>>,
                        headers: BaseAPI.GetHydraHeaders())
                    .ConfigureAwait(false);

                ValidateResponse(response);

                return response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Works like GetCitiesAsync but for the service's shop cities, and forwards the
        /// cancellation token to the request.
        /// </summary>
        public async Task<List<City>> GetShopCitiesAsync(string deliveryMethodId,
            CancellationToken cancellationToken = default)
        {
            try
            {
                var response = await BaseAPI
                    .SendAsync<List<City>>(
                        OrderApiRoot + "delivery_services/" + deliveryMethodId + "/shop_cities",
                        RequestMethodType.GET,
                        deserializeFunc: BaseAPI.DeserializeHydraMember<List<City>>,
                        headers: BaseAPI.GetHydraHeaders(),
                        cancellationToken: cancellationToken)
                    .ConfigureAwait(false);

                ValidateResponse(response);

                return response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Lists the warehouses of a shop city through the shop_warehouses path, forwarding the
        /// cancellation token.
        /// </summary>
        public async Task<List<Warehouse>> GetShopsInCityAsync(string cityId,
            CancellationToken token = default)
        {
            try
            {
                var response = await BaseAPI
                    .SendAsync<List<Warehouse>>(
                        OrderApiRoot + "shop_cities/" + cityId + "/shop_warehouses",
                        RequestMethodType.GET,
                        deserializeFunc: BaseAPI.DeserializeHydraMember<List<Warehouse>>,
                        headers: BaseAPI.GetHydraHeaders(),
                        cancellationToken: token)
                    .ConfigureAwait(false);

                ValidateResponse(response);

                return response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Lists the warehouses of a delivery city, as opposed to a shop city.
        /// </summary>
        public async Task<List<Warehouse>> GetWarehousesAsync(string cityId)
        {
            try
            {
                var response = await BaseAPI
                    .SendAsync<List<Warehouse>>(
                        OrderApiRoot + "delivery_cities/" + cityId + "/warehouses",
                        RequestMethodType.GET,
                        deserializeFunc: BaseAPI.DeserializeHydraMember<List<Warehouse>>,
                        headers: BaseAPI.GetHydraHeaders())
                    .ConfigureAwait(false);

                ValidateResponse(response);

                return response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Uses the same shop-city route family as GetShopsInCityAsync but with the shop_warehouse
        /// path segment and no cancellation token.
        /// </summary>
        public async Task<List<Warehouse>> GetWarehousesShopAsync(string cityId)
        {
            try
            {
                var response = await BaseAPI
                    .SendAsync<List<Warehouse>>(
                        OrderApiRoot + "shop_cities/" + cityId + "/shop_warehouse",
                        RequestMethodType.GET,
                        deserializeFunc: BaseAPI.DeserializeHydraMember<List<Warehouse>>,
                        headers: BaseAPI.GetHydraHeaders())
                    .ConfigureAwait(false);

                ValidateResponse(response);

                return response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Asks the server for the shipping cost of a method to a city. The city id is sent as
        /// cityWarehouse, and the reply is parsed by DeserializeShippingCost.
        /// </summary>
        public async Task<int> CalculateShippingCostAsync(string shippingMethodId, string cityId)
        {
            try
            {
                var headers = BaseAPI.GetHydraHeaders();
                headers.Add(CartTokenHeader, CartToken);
                var response = await BaseAPI
                    .SendAsync<int>(
                        OrderApiRoot + "checkouts/" + CartId + "/calculate_shipping_cost",
                        RequestMethodType.POST,
                        new
                        {
                            shippingMethod = shippingMethodId,
                            cityWarehouse = cityId
                        },
                        deserializeFunc: DeserializeShippingCost,
                        headers: headers)
                    .ConfigureAwait(false);

                ValidateResponse(response);

                return response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Posts a cart token in the request body to the orders endpoint and returns the result.
        /// GetOrderAsync uses the returned Token as its cart token header; this request carries no
        /// cart token header itself.
        /// </summary>
        private async Task<CreateOrderResult> PostOrderAsync(string cartToken)
        {
            try
            {
                var response = await BaseAPI
                    .SendAsync<CreateOrderResult>(
                        OrderApiRoot + "orders",
                        RequestMethodType.POST,
                        new
                        {
                            cartToken
                        },
                        headers: BaseAPI.GetHydraHeaders())
                    .ConfigureAwait(false);

                if (!response.Succeed) throw new APIResponseException(response);

                return response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Reads an order by id. Without specificTokenValue, the current CartToken goes in the
        /// header. Otherwise the value is first sent through PostOrderAsync and the returned Token
        /// is used, so each such read also issues a POST to orders.
        /// </summary>
        public async Task<Order> GetOrderAsync(string orderId, string specificTokenValue = null)
        {
            try
            {
                _logService.Trace(nameof(OrderService), $"{nameof(GetOrderAsync)}({orderId})");

                var headers = BaseAPI.GetHydraHeaders();

                if (string.IsNullOrWhiteSpace(specificTokenValue))
                {
                    headers.Add(CartTokenHeader, CartToken);
                }
                else
                {
                    var token = await PostOrderAsync(specificTokenValue);
                    headers.Add(CartTokenHeader, token.Token);
                }

                var response = await BaseAPI
                    .SendAsync<Order>(OrderApiRoot + "orders/" + orderId,
                        RequestMethodType.GET,
                        headers: headers)
                    .ConfigureAwait(false);

                if (!response.Succeed) throw new APIResponseException(response);

                return response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Lists the signed-in user's orders, newest first by CreatedAt. An empty user id throws
        /// before any request is sent.
        /// </summary>
        public async Task<List<Order>> GetOrdersAsync()
        {
            try
            {
                var userId = ProfileService.UserId;

                if (string.IsNullOrEmpty(userId))
                    throw new Exception("Unauthorized user");

                var headers = BaseAPI.GetHydraHeaders();
                var response = await BaseAPI
                    .SendAsync<List<Order>>(OrderApiRoot + "users/" + userId + "/orders",
                        RequestMethodType.GET,
                        deserializeFunc: BaseAPI.DeserializeHydraMember<List<Order>>,
                        headers: headers)
                    .ConfigureAwait(false);

                if (!response.Succeed) throw new APIResponseException(response);

                return response.ResponseObject.OrderByDescending(x => x.CreatedAt).ToList();
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        /// <summary>
        /// Places an order from the current checkout in a fixed sequence: update the checkout,
        /// confirm it, read the order whose id is the current cart id, then post the order's
        /// TokenValue. Each step awaits the previous one, so a failure stops the chain. The
        /// returned order is the one read before the final post.
        /// </summary>
        public async Task<Order> CreateOrderAsync(User user, string paymentMethodId, ShippingAddress shippingAddress,
            string shippingMethodHydraId, string additionalInfo)
        {
            try
            {
                _logService.Trace(nameof(OrderService), $"{nameof(CreateOrderAsync)}");

                await UpdateCheckoutAsync(user, shippingAddress, paymentMethodId, shippingMethodHydraId,
                    additionalInfo);

                await ConfirmCheckoutAsync();

                // CartId is read after confirmation, and the order is looked up under that id.
                var orderResponse = await GetOrderAsync(CartId);

                // The result of this post is discarded.
                await PostOrderAsync(orderResponse.TokenValue);

                return orderResponse;
            }
            catch (Exception e)
            {
                _logService.Debug(this, "", e);
                throw;
            }
        }

        /// <summary>
        /// Parses a response with "success", "result" and "eror_description" fields into an
        /// ApiServiceResponse. An empty or whitespace result gives the default T. Any parsing
        /// error, including a missing field, is logged as a warning and returns a failed response
        /// with the localized try-later message instead of throwing.
        /// </summary>
        protected ApiServiceResponse<T> Deserialize<T>(string str) where T : new()
        {
            try
            {
                var hydraResponse = JToken.Parse(str);

                // On a JObject a missing key yields null, so ToString throws and the catch below
                // handles it.
                var success = hydraResponse["success"].ToString();
                var result = hydraResponse["result"].ToString();
                var errorDescription = hydraResponse["eror_description"].ToString();

                T deserializedObject;

                if (string.IsNullOrWhiteSpace(result))
                {
                    deserializedObject = default;
                }
                else
                {
                    // The result token is parsed again from its string form; for a string-valued
                    // result, that text must itself be JSON.
                    deserializedObject =
                        JsonConvert.DeserializeObject<T>(hydraResponse["result"].ToString());
                }

                // Succeed is true only when the success text exactly matches one of three accepted
                // literal values; any other text, including different casing, counts as failure.
                return new ApiServiceResponse<T>
                {
                    ResponseObject = deserializedObject,
                    Succeed = success == "Да" || success == "Yes" || success == "Так",
                    Errors = errorDescription
                };
            }
            catch (Exception e)
            {
                _logService.Warn(this, exception: e);
                return new ApiServiceResponse<T>
                {
                    Succeed = false,
                    Errors = LocalizationResource.ErrorTryLater
                };
            }
        }

        /// <summary>
        /// Reads only the numeric "cost" field, so {"cost": 60} gives 60. A missing or non-numeric
        /// cost ends in a failed response with the try-later message, logged as a warning.
        /// </summary>
        protected ApiServiceResponse<int> DeserializeShippingCost(string str)
        {
            try
            {
                var hydraResponse = JToken.Parse(str);

                var cost = hydraResponse["cost"].ToObject<int>();

                return new ApiServiceResponse<int>
                {
                    ResponseObject = cost
                };
            }
            catch (Exception e)
            {
                _logService.Warn(this, exception: e);
                return new ApiServiceResponse<int>
                {
                    Succeed = false,
                    Errors = LocalizationResource.ErrorTryLater
                };
            }
        }

        /// <summary>
        /// Turns an unsuccessful response into APIResponseException; most calls in this service
        /// share this failure path.
        /// </summary>
        private void ValidateResponse(IApiServiceResponse response)
        {
            if (!response.Succeed)
            {
                throw new APIResponseException(response);
            }
        }
    }
}
