/*
 * Drives a product page opened from a deep link. The test chooses a colour and a size, views the
 * size table, adds the product to the cart and the wishlist, and orders it in one click by phone
 * number. It then checks the screens and the one-click orders the back end received. A separate
 * check asks the app's services for the size table under two cultures.
 */
using System.Linq;
using System.Threading.Tasks;
using TelnoZa.Extentions;
using Xunit;

namespace TelnoZa.Tests
{
    /// <summary>The product page: colours, sizes, size table, adding to the cart and the wishlist, the one-click order.</summary>
    public class ProductPageTests
    {
        private const string RedDress = "https://store.example/p1002-belted-midi-dress";

        [Fact]
        public void A_product_is_chosen_by_colour_and_size_then_added_to_cart_and_wishlist_and_ordered_by_phone()
        {
            using var phone = StartTests.StartPhone();
            phone.Do("back");

            // Each screen is kept in order and asserted at the end. select picks a numbered row of
            // the open popup, and answer picks a button of the prompt.
            var page = phone.Do("link " + RedDress);
            var colours = phone.Do("tap Колір");
            var black = phone.Do("select 1");
            var table = phone.Do("tap Таблиця розмірів");
            phone.Do("back");
            var sizes = phone.Do("tap Купити");
            var sheet = phone.Do("select 2");
            var added = phone.Do("answer Додати до кошика");
            var cart = phone.Do("tap ic_bottom_basket");
            phone.Do("back");
            var saved = phone.Do("tap ic_heart_empty");
            phone.Do("tap Купити");
            phone.Do("answer Купити в один клік");
            phone.Do("type phoneNumberEntry +380 (67) 123-45-67");
            var ordered = phone.Do("tap Купити");

            Assert.Contains("Сукня міді з поясом", page);
            // The original price sits between ~~ marks, and after black is chosen the page shows
            // the current price with its cashback.
            Assert.Contains("~~₴ 2399~~", page);
            Assert.Contains("Червоний", page);
            Assert.Contains("-- popup ProductColorsPopup --\nКолір\n1. Чорний", colours.Replace("\r", ""));
            Assert.Contains("Чорний", black);
            Assert.Contains("₴ 1899 (94₴ кешбек)", black);
            Assert.Contains("<image women-uk.png>", table);
            Assert.Contains("-- popup ProductSizesPopup --", sizes);
            Assert.Contains("!! Як оформити замовлення? <Додати до кошика> <Купити в один клік>", sheet);
            Assert.Contains("Віскоза 100%", sheet);
            Assert.Contains("Додано до кошика", added);
            Assert.Contains("== CartPage ==\nКошик\n1. Сукня міді з поясом", cart.Replace("\r", ""));
            Assert.Contains("Додано до обраного", saved);
            Assert.DoesNotContain("BuyOneClickPopUp", ordered);
            // The formatted number typed into the field reaches the back end as digits only.
            Assert.Contains(BackEnd.State.OneClickOrders, o => (string)o["phone"] == "380671234567");
        }

        [Theory]
        [InlineData("")]
        [InlineData("+380 (67) 123")]
        public void A_one_click_order_without_a_whole_phone_number_gets_the_message_and_is_not_sent(string number)
        {
            using var phone = StartTests.StartPhone();
            phone.Do("back");
            phone.Do("link https://store.example/p1021-leather-tote-bag");
            var before = BackEnd.State.OneClickOrders.Count;

            phone.Do("tap Купити");
            phone.Do("answer Купити в один клік");
            // TrimEnd drops the trailing space when the number is empty, so the field gets no
            // text.
            phone.Do(("type phoneNumberEntry " + number).TrimEnd());
            var screen = phone.Do("tap Купити");

            Assert.Contains("!! Помилка: Невірний номер телефону", screen);
            Assert.Equal(before, BackEnd.State.OneClickOrders.Count);
        }

        [Theory]
        [InlineData("uk", "women-uk.png")]
        [InlineData("en", "women-en.png")]
        public async Task The_size_table_comes_in_the_current_language(string language, string image)
        {
            var app = new AppServices();
            // The product is read before the culture changes. The finally block puts Ukrainian
            // back, because the culture is shared with the tests that follow.
            var dress = await app.Products.GetProductByUrlAsync(RedDress);
            try
            {
                Extending.TrySetCulture(language);

                var table = await app.Products.GetSizeTableAsync(dress.Id);

                Assert.EndsWith(image, table);
            }
            finally
            {
                Extending.TrySetCulture("uk");
            }
        }
    }
}
