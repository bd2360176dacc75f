/*
 * Drives the app end to end on a Phone by text commands such as tap, type, back, refresh and url,
 * and asserts on the text screen each command returns. The back end is prepared beside the device.
 * OpenCart posts items into the device's cart over HTTP with the cart token the app keeps in
 * preferences. NewUser registers a user and then sets its cashback in BackEnd.State. One test puts
 * stock on hold and takes it off again in a finally block. Until re-reads the screen for lists
 * that fill a moment later, and OpenGuestCheckout opens the checkout as a guest before
 * ChooseKyivWarehouse fills the delivery fields.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using TelnoZa.Device;
using TelnoZa.Localization;
using Xunit;

namespace TelnoZa.Tests
{
    /// <summary>Job 11: the cart, the checkout, the LiqPay payment and my orders, driven through the device.</summary>
    public class CartCheckoutTests
    {
        private const string BlackDressXs = "aff7406a-0783-0525-83cd-c741bfd33119";
        private const string RedDressS = "b74f78df-806f-6e1e-c9ba-e2d4ec0b7cf4";
        private const string BlueBlouseM = "4f35234e-186e-fc19-81df-7534ae980151";
        /// <summary>
        /// Read by key through the resource manager with the current culture, to match the text the
        /// cart shows for a line with too little stock.
        /// </summary>
        private static string NotEnough => LocalizationResource.ResourceManager.GetString("Cart_NotEnough", LocalizationResource.Culture);

        [Fact]
        public void A_guest_cart_is_merged_on_sign_in_checked_out_with_LiqPay_and_listed_in_my_orders()
        {
            var (email, password) = NewUser("Марина", 200);
            using var phone = StartTests.StartPhone();
            OpenCart(phone, (BlackDressXs, 1), (RedDressS, 1));

            var screen = phone.Do("refresh");
            Assert.Contains("Червоний", screen);
            // Both lines at one unit each total 3798; after the plus button adds a unit to the
            // first line, the total rises by 1899 to 5697.
            Assert.Contains("₴ 3798", screen);
            phone.Do("tap 1");
            Assert.Contains("-- popup SetQuantityPopUp --", phone.Do("tap ic_plus"));
            Assert.Contains("₴ 5697", phone.Do("back"));

            phone.Do("tap Оформити замовлення");
            phone.Do("tap Увійти");
            phone.Do("type Електронна пошта " + email);
            phone.Do("type Пароль " + password);
            phone.Do("tap [Увійти]");
            // Signing in with a guest cart asks whether to merge the carts; answering OK then
            // leads to the checkout page.
            screen = Until(phone, LocalizationResource.Cart_MergeCarts);
            screen = Until(phone, "CheckOutPage", "answer OK");
            // The checkout form is filled from the signed-in user's profile.
            Assert.Contains("{Ім'я: Марина}", screen);

            phone.Do("tap Використати кешбек");
            // The user has 200 cashback, so a slider value of 900 is held at 200, and the entry of
            // 100000 below is held there too.
            Assert.Contains("{CashbackEntry: 200", phone.Do("type SkiaSlider 900"));
            // The slider's step may show 100 as 99.9, so both are accepted.
            Assert.Matches(@"\{CashbackEntry: (99\.9|100)", phone.Do("type SkiaSlider 100"));
            screen = phone.Do("type CashbackEntry 100000");
            Assert.Contains("{CashbackEntry: 200", screen);
            // 5697 less the 200 cashback gives 5497.00.
            Assert.Contains("5497.00", screen);

            ChooseKyivWarehouse(phone);
            phone.Do("tap Оплатити");
            Until(phone, "Оплата карткою онлайн");
            screen = phone.Do("tap Оплата карткою онлайн");
            Assert.Contains("== LiqPayPage ==", screen);

            // The order is read from the back end before the return address is opened, as the last
            // one whose user has this email.
            var order = BackEnd.State.Orders.Last(o => BackEnd.State.FindUser(o.UserId)?.Email == email);
            // Opening the address the payment page returns to leads the app to the processed-order
            // page, which shows the order number.
            screen = phone.Do("url " + ReturnAddress(screen));
            screen = Until(phone, order.Number);
            Assert.Contains("== ProcessedOrderPage ==", screen);

            phone.Do("tap OrdersButton");
            Until(phone, "Замовлення №" + order.Number);
            screen = Until(phone, "OrderPage ==", "tap Замовлення №" + order.Number);
            Assert.Contains("5497", screen);
            Assert.Contains("Відділення №1", screen);
            Assert.Equal(0m, order.Paid); // LiqPay's stand-in reports the payment unpaid
        }

        [Fact]
        public void A_guests_cash_on_delivery_order_shows_its_totals_after_the_checkout()
        {
            using var phone = StartTests.StartPhone();
            OpenGuestCheckout(phone);
            phone.Do("type Ім'я Олена");
            phone.Do("type Прізвище Коваль");
            phone.Do("type Номер телефону +380501234567");
            ChooseKyivWarehouse(phone);
            Until(phone, "Оплата при отриманні", "tap Оплатити");

            phone.Do("tap Оплата при отриманні");
            // The newest order in the back end's state is the one this checkout just placed.
            var screen = Until(phone, BackEnd.State.Orders.Last().Number);

            // One black dress and two red ones give the same 5697 as the three units in the first
            // test.
            Assert.Contains("5697", screen);
        }

        /// <summary>
        /// Each row breaks one rule, given by the name of the resource text expected: a two-letter
        /// first or last name, no warehouse chosen, or a two-digit phone number; the payment
        /// methods popup must then not open.
        /// </summary>
        [Theory]
        [InlineData("Ол", "Коваль", "+380501234567", true, nameof(LocalizationResource.FirstName_TooShort))]
        [InlineData("Олена", "Ко", "+380501234567", true, nameof(LocalizationResource.LastName_TooShort))]
        [InlineData("Олена", "Коваль", "+380501234567", false, nameof(LocalizationResource.Ckeckout_ErrorText))]
        [InlineData("Олена", "Коваль", "12", true, nameof(LocalizationResource.SupportPage_IncorrectPhoneNumber))]
        public void An_empty_or_wrong_required_field_gets_the_checkout_check(string first, string last, string number, bool pickWarehouse, string message)
        {
            using var phone = StartTests.StartPhone();
            OpenGuestCheckout(phone);
            if (pickWarehouse)
            {
                phone.Do("tap Місто");
                Until(phone, "Київ");
                phone.Do("tap Київ");
                phone.Do("tap Відділення Нової Пошти");
                Until(phone, "Відділення №1");
                phone.Do("tap Відділення №1");
            }
            phone.Do("type Ім'я " + first);
            phone.Do("type Прізвище " + last);
            phone.Do("type Номер телефону " + number);

            var screen = phone.Do("tap Оплатити");

            Assert.Contains("!! " + LocalizationResource.Error + ": " + LocalizationResource.ResourceManager.GetString(message, LocalizationResource.Culture), screen);
            Assert.DoesNotContain("PaymentMethodsPopUp", screen);
        }

        /// <summary>
        /// WELCOME10 takes 10% off 5697, giving 5127.30; an unknown code leaves the total at
        /// 5697.00.
        /// </summary>
        [Theory]
        [InlineData("WELCOME10", nameof(LocalizationResource.CheckOur_PromoCodeSuccess), "5127.30")]
        [InlineData("SPRING2020", nameof(LocalizationResource.CheckOut_PromoCodeError), "5697.00")]
        public void A_promo_code_gives_its_discount_or_the_wrong_code_message(string code, string message, string total)
        {
            using var phone = StartTests.StartPhone();
            OpenGuestCheckout(phone);

            phone.Do("type Промокод " + code);
            var screen = phone.Do("tap Застосувати");

            // A promo message shows with an empty title, so nothing stands between "!! " and the
            // colon.
            Assert.Contains("!! : " + LocalizationResource.ResourceManager.GetString(message, LocalizationResource.Culture), screen);
            Assert.Contains(total + " грн", screen);
        }

        [Fact]
        public void An_item_beyond_the_stock_shows_not_enough_stops_the_checkout_and_its_quantity_is_bounded_by_the_stock()
        {
            var variant = BackEnd.State.Variant(BlueBlouseM);
            using var phone = StartTests.StartPhone();
            OpenCart(phone, (BlueBlouseM, 2));
            // Putting all but one of the available units on hold leaves one free, fewer than the
            // two in the cart.
            var hold = variant.Available - 1;
            variant.OnHold += hold;
            try
            {
                var screen = phone.Do("refresh");
                Assert.Contains(NotEnough, screen);

                phone.Do("tap Оформити замовлення");
                screen = phone.Do("tap Продовжити як гість");
                // With too little stock the checkout page does not open; the order popup appears
                // over the cart instead.
                Assert.Contains("-- popup OrderPopup --", screen);
                Assert.DoesNotContain("CheckOutPage", screen);
                phone.Do("back");

                // Carriage returns are removed so the newline after the popup name matches on any
                // platform; the quantity popup offers only the one free unit, and the plus button
                // does not go past it.
                Assert.Contains("-- popup SetQuantityPopUp --\n1", phone.Do("tap 2").Replace("\r", ""));
                Assert.Contains("-- popup SetQuantityPopUp --\n1", phone.Do("tap ic_plus").Replace("\r", ""));
                screen = phone.Do("back");
                Assert.DoesNotContain(NotEnough, screen);
                // One blouse is left in the cart, at 899.
                Assert.Contains("₴ 899", screen);
            }
            finally
            {
                // The hold is taken off even when an assertion fails, so later tests see the stock
                // as it was.
                variant.OnHold -= hold;
            }
        }

        [Fact]
        public void Choosing_the_size_an_item_has_or_a_delete_that_fails_leaves_the_cart_usable()
        {
            using var phone = StartTests.StartPhone();
            OpenCart(phone, (BlackDressXs, 1));
            phone.Do("refresh");

            // Until taps XS and waits for the size popup; tapping XS there picks the size the line
            // already has.
            Until(phone, "-- popup SizeVariantsPopup --", "tap XS");
            phone.Do("tap XS");
            Assert.Contains("-- popup SetQuantityPopUp --", phone.Do("tap 1"));
            phone.Do("back");

            // Emptying the cart in the back end makes the delete below fail.
            BackEnd.State.Carts.Last(c => c.Items.Any(i => i.VariantId == BlackDressXs)).Items.Clear(); // deleted on another phone
            var screen = phone.Do("tap Видалити");

            Assert.Contains("!! " + LocalizationResource.Error + ": " + LocalizationResource.ErrorTryLater, screen);
            // Once the failure is shown, the page is no longer in its loading state.
            Assert.DoesNotContain("(loading…)", screen);
        }

        // The cart page through the basket icon of the search tab, with these items put into the device's cart.
        private static void OpenCart(Phone phone, params (string Variant, int Count)[] items)
        {
            // The cart page is opened before the items are posted, so callers refresh it to see
            // them.
            phone.Do("back");
            phone.Do("tab SearchPage");
            phone.Do("tap ic_bottom_basket");
            // The app keeps its cart token in preferences; sending it as X-ORDER-TOKEN adds the
            // items to this device's cart.
            var token = Xamarin.Essentials.Preferences.Get("CartToken", string.Empty);
            using var http = new HttpClient();
            foreach (var (variant, count) in items)
            {
                // TELNOZA_API_URL gives the back end's base address.
                var request = new HttpRequestMessage(HttpMethod.Post, Environment.GetEnvironmentVariable("TELNOZA_API_URL") + "/_order/cart_items")
                {
                    Content = new StringContent(new JObject { ["count"] = count, ["variant"] = variant }.ToString(), Encoding.UTF8, "application/json")
                };
                request.Headers.Add("X-ORDER-TOKEN", token);
                // A failed post fails the test at once rather than leaving the cart short.
                Assert.True(http.Send(request).IsSuccessStatusCode);
            }
        }

        private static void OpenGuestCheckout(Phone phone)
        {
            OpenCart(phone, (BlackDressXs, 1), (RedDressS, 2));
            phone.Do("refresh");
            phone.Do("tap Оформити замовлення");
            // Until taps the guest button and waits for the checkout page.
            Until(phone, "CheckOutPage", "tap Продовжити як гість");
        }

        // Nova Poshta's warehouse №1 in Kyiv, chosen on the checkout page.
        private static void ChooseKyivWarehouse(Phone phone)
        {
            phone.Do("tap Місто");
            Until(phone, "Київ");
            phone.Do("tap Київ");
            phone.Do("tap Відділення Нової Пошти");
            Until(phone, "Відділення №1");
            phone.Do("tap Відділення №1");
        }

        /// <summary>
        /// Registers the user through the back end's API, then sets its cashback straight in
        /// BackEnd.State, since the sign-up body carries none; the password returned is the one
        /// posted.
        /// </summary>
        private static (string Email, string Password) NewUser(string name, decimal cashback)
        {
            var email = BackEnd.NewEmail();
            using var http = new HttpClient();
            var body = new JObject { ["Name"] = name, ["LastName"] = "Шевчук", ["Email"] = email, ["Telephone"] = "380501112233", ["Password"] = "secret123" };
            var response = http.PostAsync(Environment.GetEnvironmentVariable("TELNOZA_API_URL") + "/_user/users", new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result;
            Assert.True(response.IsSuccessStatusCode);
            BackEnd.State.Users.Single(u => u.Email == email).CashbackAvailable = cashback;
            return (email, "secret123");
        }

        // The address LiqPay's page returns to, from the signed data of the page the web view shows.
        private static string ReturnAddress(string screen)
        {
            // The regex takes the data parameter up to the next & or >; it is URL-unescaped,
            // decoded from Base64 as UTF-8 JSON, and its result_url field is returned.
            var data = Uri.UnescapeDataString(Regex.Match(screen, "data=([^&>]+)").Groups[1].Value);
            return (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(data)))["result_url"];
        }

        // Runs the command, then shows the screen again until it holds the text (lists some pages fill a moment later).
        private static string Until(Phone phone, string text, string command = "show")
        {
            var screen = phone.Do(command);
            // At most 50 re-reads 100 ms apart, about five seconds, before the assertion below
            // fails the test.
            for (var i = 0; i < 50 && !screen.Contains(text); i++)
            {
                Thread.Sleep(100);
                screen = phone.Show();
            }
            Assert.Contains(text, screen);
            return screen;
        }
    }
}
