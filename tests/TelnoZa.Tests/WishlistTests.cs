/*
 * End-to-end tests of the wishlist that drive a scripted phone through text commands and check the
 * screen text it returns, the back end's state and the guest's local file. A guest's saved
 * products are kept as JSON in that file. After the guest signs in, the file is gone and the same
 * products sit in the back end's wishlist under the user's id. The last theory calls the wishlist
 * service directly, once as a guest and once signed in, to check how it handles duplicates and
 * missing items.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelnoZa.Device;
using TelnoZa.Models;
using Xunit;

namespace TelnoZa.Tests
{
    /// <summary>Issue 10: the wishlist, a guest's in the app's local file, a signed-in user's on the back end.</summary>
    public class WishlistTests
    {
        /// <summary>
        /// Id of the dress opened by the name "Сукня міді з поясом"; the first test finds this id
        /// in the guest file after saving that dress.
        /// </summary>
        const string DressId = "dd6ca041-a739-5872-b0c7-a1a53369e2a6";

        // The file the app keeps a guest's wishlist in: Wishlist.txt in the ApplicationData folder.
        static string GuestFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Wishlist.txt");

        /// <summary>
        /// Counts carts holding at least one item whose variant is this dress in size S; the is-var
        /// pattern only binds the variant and always matches.
        /// </summary>
        static int CartsWithDressInS() => BackEnd.State.Carts.Count(c => c.Items.Any(i =>
            BackEnd.State.Variant(i.VariantId) is var v && v.Product.Id == DressId && v.Size == "S"));

        [Fact]
        public void A_guest_saves_a_product_buys_it_in_a_size_and_deletes_it()
        {
            using var phone = StartTests.StartPhone();
            phone.Do("back");
            phone.Do("tab CommentsPage");
            phone.Do("tap Сукня міді з поясом");
            Assert.Contains("Додано до обраного", phone.Do("tap ic_heart_empty"));

            var screen = phone.Do("tab BookmarksPage");
            Assert.Contains("Сукня міді з поясом", screen);
            // The card lists the sizes XS, S, L, XL, so "select 2" in the size popup below picks
            // S, the size CartsWithDressInS looks for.
            Assert.Contains("XS, S, L, XL", screen);
            Assert.Contains(DressId, File.ReadAllText(GuestFile));

            Assert.Contains("-- popup ProductSizesPopup --", phone.Do("tap Купити"));
            Assert.Contains("!! Як оформити замовлення?", phone.Do("select 2"));
            // The count is taken just before the cart answer, so the later +1 comes from that add
            // alone.
            var carts = CartsWithDressInS();
            Assert.Contains("Додано до кошика", phone.Do("answer Додати до кошика"));
            Assert.Equal(carts + 1, CartsWithDressInS());

            screen = phone.Do("tap Видалити з обраного");
            Assert.Contains("<image EmptyCart.svg>", screen);
            Assert.DoesNotContain("Видалити з обраного", screen);
            // A guest's emptied list leaves an empty JSON array in the file; after sign-in the
            // file is removed instead.
            Assert.Equal("[]", File.ReadAllText(GuestFile));
        }

        [Fact]
        public void A_guests_items_from_a_list_go_to_the_back_end_on_sign_in_and_are_deleted_there()
        {
            using var phone = StartTests.StartPhone();
            phone.Do("back");
            phone.Do("tab SearchPage");
            phone.Do("select 1");
            phone.Do("select 1");
            Assert.Contains("Додано до обраного", phone.Do("tap ic_heart_empty"));
            // Single fails unless the file holds exactly one entry; reading the id back keeps the
            // test working whichever product search lists first.
            var productId = (string)Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(GuestFile)).Single()["ProductId"];
            var name = BackEnd.State.Product(productId).Name.Get("uk");

            var email = BackEnd.NewEmail();
            // The account is registered through a separate AppServices, so the phone only signs in
            // to an account that already exists.
            Assert.True(new AppServices().Auth.RegisterNew(new User { FirstName = "Ірина", LastName = "Test", Email = email, PhoneNumber = "380501234567" }, "secret123").Result.Succeed);
            phone.Do("tab AccountPage");
            phone.Do("tap Увійти");
            phone.Do("type Електронна пошта " + email);
            phone.Do("type Пароль secret123");
            phone.Do("tap Увійти");
            var user = BackEnd.State.Users.Single(u => u.Email == email).Id;

            // Sign-in moves the list: the guest file is gone and the back end holds the saved
            // product under the new user's id.
            Assert.False(File.Exists(GuestFile));
            Assert.Contains(BackEnd.State.Wishlist, w => w.User == user && w.Product == productId);
            Assert.Contains(name, phone.Do("tab BookmarksPage"));

            Assert.Contains("<image EmptyCart.svg>", phone.Do("tap Видалити з обраного"));
            Assert.DoesNotContain(BackEnd.State.Wishlist, w => w.User == user);
        }

        [Fact]
        public void A_guests_saved_items_go_to_the_back_end_on_a_sign_in_right_after_a_restart()
        {
            var email = BackEnd.NewEmail();
            Assert.True(new AppServices().Auth.RegisterNew(new User { FirstName = "Ірина", LastName = "Test", Email = email, PhoneNumber = "380501234567" }, "secret123").Result.Succeed);
            using (var phone = StartTests.StartPhone())
            {
                phone.Do("back");
                phone.Do("tab CommentsPage");
                phone.Do("tap Сукня міді з поясом");
                phone.Do("tap ic_heart_empty");
                phone.Do("back");
                phone.Do("tap Джинси слім");
                Assert.Contains("Додано до обраного", phone.Do("tap ic_heart_empty"));
            }
            // The first phone has been disposed; this second phone simulates a restart and waits
            // up to ten seconds for the main popup before going on.
            using (var phone = Phone.Start())
            {
                SpinWait.SpinUntil(() => phone.Show().Contains("-- popup MainPopup --"), 10000);
                phone.Do("back");
                phone.Do("tab AccountPage");
                phone.Do("tap Увійти");
                phone.Do("type Електронна пошта " + email);
                phone.Do("type Пароль secret123");
            }
            var user = BackEnd.State.Users.Single(u => u.Email == email).Id;

            // Two entries are expected, one for the dress and one for the jeans saved before the
            // restart.
            Assert.Equal(2, BackEnd.State.Wishlist.Count(w => w.User == user));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task A_product_saved_twice_is_kept_once_and_removing_a_missing_item_is_no_error(bool signedIn)
        {
            BackEnd.FreshDevice();
            var app = new AppServices();
            if (signedIn)
            {
                var user = new User { FirstName = "Ivan", LastName = "Petrenko", Email = BackEnd.NewEmail(), PhoneNumber = "380501234567" };
                Assert.True((await app.Auth.RegisterNew(user, "secret123")).Succeed);
                await app.Profile.InitAsync();
            }
            // The list is loaded once before the adds, so the adds work on current contents.
            await app.Wishlist.GetWishlistItemsAsync();

            await app.Wishlist.AddProductToWishlistAsync(DressId);
            await app.Wishlist.AddProductToWishlistAsync(DressId);
            // A random id was never saved, so this removal must finish without an error.
            await app.Wishlist.RemoveProductFromWishlistAsync(Guid.NewGuid().ToString());

            var item = Assert.Single(await app.Wishlist.GetWishlistItemsAsync());
            Assert.Equal(DressId, item.ProductId);
            // Only a guest keeps a local file; a signed-in user's list lives on the back end.
            Assert.Equal(!signedIn, File.Exists(GuestFile));
        }
    }
}
