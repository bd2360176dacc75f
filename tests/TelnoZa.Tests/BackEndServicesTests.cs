/*
 * Exercises the app's services directly against the ShopApi server, with no UI. Each test gets a
 * fresh data folder from the constructor, usually registers a user through SignedUpAsync, then
 * calls services and checks their results or the back end's state. The tests cover signing in
 * again when a call lacks a valid token, sign-in and sign-up errors, the cart-to-order flow with a
 * promo code, the wishlist, comment likes and filtered product lists.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TelnoZa.Models;
using TelnoZa.Services;
using Xunit;

namespace TelnoZa.Tests
{
    /// <summary>The app's own services against ShopApi: the rules the jobs rest on.</summary>
    public class BackEndServicesTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts on a fresh device.
        /// </summary>
        public BackEndServicesTests() => BackEnd.FreshDevice();

        /// <summary>
        /// Registers, then runs Profile.InitAsync so the profile knows its user; the UserId used to
        /// build the stale token comes from there.
        /// </summary>
        static async Task<AppServices> SignedUpAsync(string email = null)
        {
            var app = new AppServices();
            var user = new User { FirstName = "Ivan", LastName = "Petrenko", Email = email ?? BackEnd.NewEmail(), PhoneNumber = "380501234567" };
            var response = await app.Auth.RegisterNew(user, "secret123");
            // The back end's errors become the failure message if the sign-up is refused.
            Assert.True(response.Succeed, response.Errors);
            await app.Profile.InitAsync();
            return app;
        }

        [Fact]
        public async Task Sign_up_signs_in_and_a_call_without_the_token_signs_in_again_and_is_repeated()
        {
            var email = BackEnd.NewEmail();
            var app = await SignedUpAsync(email);
            Assert.True(app.Profile.IsAuthorized);

            // A client that missed the token (the start-up race): 401, sign-in with the stored credentials, the same call again.
            var api = new BaseAPI(new HttpClient(), app.Log, app.Auth);
            var profile = new ProfileService(app.Log, api, app.Auth);
            await profile.InitAsync();
            var user = await profile.GetCurrentUserAsync();

            Assert.Equal(email, user.Email);
            // After the repeated call, the new client holds a header it did not start with.
            Assert.NotNull(api.Client.DefaultRequestHeaders.Authorization);
        }

        [Fact]
        public async Task A_token_no_longer_valid_signs_in_again_and_the_call_is_repeated_with_the_new_token()
        {
            var email = BackEnd.NewEmail();
            var app = await SignedUpAsync(email);

            // The back end restarted with a new signing key: the token the app holds is refused.
            var stale = new ShopApi.Jwt(new byte[32]).Create(new JObject { ["type"] = "user", ["id"] = app.Profile.UserId });
            // Replaces the header Api's client sends, so GetCurrentUserAsync starts with a refused
            // token and succeeds only through the sign-in-and-repeat path.
            app.Api.Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", stale);
            var user = await app.Profile.GetCurrentUserAsync();

            Assert.Equal(email, user.Email);
        }

        [Fact]
        public async Task Sign_in_errors_come_from_the_back_end()
        {
            var email = BackEnd.NewEmail();
            await SignedUpAsync(email);
            // New services that never signed in, so both calls start with no session.
            var app = new AppServices();

            var wrong = await app.Auth.SignIn(email, "not-the-password");
            // The same e-mail again: the back end answers 400.
            var taken = await app.Auth.RegisterNew(new User { FirstName = "A", LastName = "B", Email = email, PhoneNumber = "380501234567" }, "secret123");

            Assert.False(wrong.Succeed);
            Assert.False(string.IsNullOrWhiteSpace(wrong.Errors));
            Assert.False(taken.Succeed);
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, taken.StatusCode);
        }

        [Fact]
        public async Task Cart_checkout_with_a_promo_and_order_follow_the_version_flow()
        {
            var app = await SignedUpAsync();
            var sorting = (await app.Filters.GetSortingItemsAsync()).First();
            // The first available product without a reduced price, then its first available
            // variant among the product's availability option keys.
            var product = (await app.Products.GetProductsBySearchAsync("", 20, 1, sorting)).First(x => x.Available && !x.PriceReduced);
            var variant = (await app.Products.GetProductVariantsAsync(product.Id, product.AvailabilityOptions.Keys.ToList())).First(x => x.Available);

            await app.Orders.AddToCartAsync(variant.Id, 2);
            var cart = await app.Orders.GetDetailedCartAsync();
            var item = Assert.Single(cart.Items);
            Assert.Equal(2, item.Quantity);
            Assert.Equal(variant.Id, item.Variant.Id);

            var checkout = await app.Orders.GetCheckoutAsync();
            // Applying the promo must change the checkout, which the following lines check by its
            // version.
            var discount = await app.Orders.CalculatePromo(await app.Products.GetPromoByCode("WELCOME10"));
            var discounted = await app.Orders.GetCheckoutAsync();
            Assert.Equal(1, discount.Active);
            Assert.True(discounted.Version > checkout.Version);
            // To two decimals the promo total is nine tenths of the items total: an ItemsTotal of
            // 4998 must give 4498.20.
            Assert.Equal(checkout.ItemsTotal * 0.9, discounted.ItemsTotalPromo, 2);
            // A code the back end does not accept gives a promo with a null PromoId rather than an
            // exception.
            Assert.Null((await app.Products.GetPromoByCode("SPRING2020")).PromoId);

            var methods = await app.Orders.GetShippingMethodsAsync();
            var method = methods.First();
            // The chain runs method, then its delivery service's cities, then that city's
            // warehouses; the address refers to them by HydraId.
            var city = (await app.Orders.GetCitiesAsync(method.DeliveryService.Id)).First();
            var warehouse = (await app.Orders.GetWarehousesAsync(city.Id)).First();
            var user = await app.Profile.GetCurrentUserAsync();
            var address = new ShippingAddress { City = city.HydraId, Warehouse = warehouse.HydraId, Type = method.Type };
            var order = await app.Orders.CreateOrderAsync(user, method.PaymentMethods.First().HydraId, address, method.HydraId, "");

            var orders = await app.Orders.GetOrdersAsync();
            // The new order must be in the user's list, still holding the single item with
            // quantity 2.
            Assert.Contains(orders, x => x.Id == order.Id);
            Assert.Equal(2, Assert.Single(order.Items).Quantity);
        }

        [Fact]
        public async Task Wishlist_of_a_signed_in_user_lives_on_the_back_end()
        {
            var app = await SignedUpAsync();
            var product = (await app.Products.GetProductsBySearchAsync("", 5, 1, (await app.Filters.GetSortingItemsAsync()).First())).First();

            await app.Wishlist.AddProductToWishlistAsync(product.Id);
            var items = (await app.Wishlist.GetWishlistItemsAsync()).ToList();
            Assert.Equal(product.Id, Assert.Single(items).ProductId);

            // Removal takes the wishlist item's Id, not the product's.
            await app.Wishlist.RemoveProductFromWishlistAsync(items[0].Id);
            Assert.Empty(await app.Wishlist.GetWishlistItemsAsync());
        }

        [Fact]
        public async Task Comments_are_paged_and_liked_on_the_back_end()
        {
            var app = await SignedUpAsync();
            // A top-level comment from the back end's state, so its product has at least one
            // comment to page.
            var commented = BackEnd.State.Comments.First(x => x.Parent == null);

            // Page 1 with page size 1 returns exactly one comment.
            var firstPage = await app.Comments.GetComments(commented.Product, 1, 1);
            var comment = Assert.Single(firstPage);
            await app.Comments.LikeCommentAsync(comment.Id);
            var liked = (await app.Comments.GetComments(commented.Product, 1, 1)).Single();

            Assert.Equal(comment.Likes + 1, liked.Likes);
        }

        [Fact]
        public async Task Filters_and_sorting_shape_the_product_list()
        {
            var app = new AppServices();
            var category = (await app.Categories.GetCategoriesAsync()).SelectMany(x => x.Children).First();
            var sorting = (await app.Filters.GetSortingItemsAsync()).ToList();
            // novelty is the sorting the back end marks as selected by default.
            Assert.Equal("novelty", sorting.Single(x => x.IsSelected).Id);

            var filters = (await app.Filters.GetFiltersAsync(category.HydraId, null)).ToList();
            var size = filters.First(x => x is not PriceFilter);
            var value = size.Values.First(x => x.Quantity > 0);
            // Selected is set on the value before the filter is passed, so the second query is
            // narrowed by that value alone.
            value.Selected = true;
            var all = (await app.Products.GetProductsByCategoryAsync(category.HydraId, 50, 1, sorting[0])).ToList();
            var filtered = (await app.Products.GetProductsByCategoryAsync(category.HydraId, 50, 1, sorting[0], new[] { size })).ToList();

            // A value's Quantity is the number of products listed with it selected, as long as
            // they fit the 50-item page.
            Assert.Equal(value.Quantity, filtered.Count);
            Assert.True(filtered.Count <= all.Count);
        }
    }
}
