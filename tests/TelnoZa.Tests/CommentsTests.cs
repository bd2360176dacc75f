/*
 * Drives the comments of a product on a started phone through text commands, where each Phone.Do
 * returns the screen as text, and checks the results against BackEnd.State. The helpers open the
 * comments tab or the dress's product page, sign a newly registered user in through the sign-in
 * prompt, read a stored comment and its shown like count, and write a small PNG to pick from the
 * gallery. Each test starts on a fresh device, so it signs in again. SignIn must follow a tap that
 * opens the prompt, because it begins by tapping the prompt's sign-in button.
 */
using System;
using System.IO;
using System.Linq;
using TelnoZa.Device;
using TelnoZa.Models;
using Xunit;

namespace TelnoZa.Tests
{
    /// <summary>Issue 9: comments on a product: the paged list with replies and photos, likes, writing a comment or a reply.</summary>
    public class CommentsTests
    {
        // The seed's belted midi dress: Марта's comment and Ірина's, with a photo and a reply.
        const string DressId = "dd6ca041-a739-5872-b0c7-a1a53369e2a6";
        const string IrynaComment = "c673f9c8-0c86-59f1-a92e-0da93986079e";

        /// <summary>
        /// Starts on a fresh device data folder, presses back once, then switches to the comments
        /// tab by its page name.
        /// </summary>
        static Phone OpenCommentsTab()
        {
            var phone = StartTests.StartPhone();
            phone.Do("back");
            phone.Do("tab CommentsPage");
            return phone;
        }

        /// <summary>The dress's comments, opened from its product page (reached from the comments tab).</summary>
        static Phone OpenDressComments()
        {
            var phone = OpenCommentsTab();
            // The tap must land on the product page, because the callers' next tap on the reviews
            // button expects to find it there.
            Assert.Contains("== ProductPage ==", phone.Do("tap Сукня міді з поясом"));
            return phone;
        }

        /// <summary>Signs a new user up on the back end and in on the device's sign-in page (opened by the prompt).</summary>
        static string SignIn(Phone phone)
        {
            // The user is registered through the app's own services, so only the sign-in screens
            // run on the phone. The returned id is found by the new, unique email.
            var email = BackEnd.NewEmail();
            var app = new AppServices();
            Assert.True(app.Auth.RegisterNew(new User { FirstName = "Оксана", LastName = "Test", Email = email, PhoneNumber = "380501234567" }, "secret123").Result.Succeed);
            // The first tap opens the sign-in page from the prompt. The last tap, on a button with
            // the same label, submits the form.
            phone.Do("tap Увійти");
            phone.Do("type Електронна пошта " + email);
            phone.Do("type Пароль secret123");
            phone.Do("tap Увійти");
            return BackEnd.State.Users.Single(u => u.Email == email).Id;
        }

        /// <summary>
        /// Single throws when no comment, or more than one, has the id, so a missing comment fails
        /// the test here.
        /// </summary>
        static ShopApi.CommentData Comment(string id) => BackEnd.State.Comments.Single(c => c.Id == id);

        /// <summary>
        /// The shown count is the stored counter plus the users in LikedBy: a counter of 3 with one
        /// liker shows 4. The tests tap the button labelled with that number.
        /// </summary>
        static int Likes(string id) => Comment(id).Likes + Comment(id).LikedBy.Count;

        static string Photo()
        {
            // File.OpenWrite does not create directories, so the folder is made first. A fresh
            // Guid name keeps the picks from colliding.
            var path = Path.Combine(Path.GetTempPath(), "telnoza-tests", Guid.NewGuid().ToString("N") + ".png");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var bitmap = new SkiaSharp.SKBitmap(40, 30))
            using (var file = File.OpenWrite(path))
                bitmap.Encode(file, SkiaSharp.SKEncodedImageFormat.Png, 100);
            return path;
        }

        [Fact]
        public void Comments_of_a_product_with_replies_likes_and_a_new_comment_with_a_photo_that_its_author_sees()
        {
            using var phone = OpenCommentsTab();
            // Each pull on the tab loads the list again.
            foreach (var text in new[] { "Перший відгук після оновлення", "Другий відгук після оновлення" })
            {
                // Each injected comment must appear after the next refresh, which shows that the
                // list is loaded again and not kept.
                lock (BackEnd.State) BackEnd.State.Comments.Add(new ShopApi.CommentData { Id = ShopApi.ShopState.NewId(), Name = "Тарас", Content = text });
                Assert.Contains(text, phone.Do("refresh"));
            }
            // Both injected comments carry the same name, so this removes both before the product
            // is opened.
            lock (BackEnd.State) BackEnd.State.Comments.RemoveAll(c => c.Name == "Тарас");
            Assert.Contains("== ProductPage ==", phone.Do("tap Сукня міді з поясом"));

            var screen = phone.Do("tap Відгуки");
            Assert.Contains("Сукня чудово сидить", screen);
            Assert.Contains("<image c1-1.jpg>", screen);
            // The seeded reply stays hidden until the replies are expanded.
            Assert.Contains("Дякуємо за відгук, Ірино!", phone.Do("tap Показати відповіді"));

            phone.Do("tap Залишити відгук");
            var user = SignIn(phone);
            var likes = Likes(IrynaComment);
            // The button labelled with the current count then shows one more, and the user joins
            // LikedBy. A second tap on the new label removes the like and restores the count.
            Assert.Contains((likes + 1).ToString(), phone.Do("tap " + likes));
            Assert.Contains(user, Comment(IrynaComment).LikedBy);
            phone.Do("tap " + (likes + 1));
            Assert.Equal(likes, Likes(IrynaComment));

            phone.Do("tap Залишити відгук");
            phone.Do("type Напишіть свій відгук Сукня якраз по фігурі");
            // The gallery pick appears as a prompt. Answering it with a file path attaches that
            // file, and the remove button then appears.
            Assert.Contains("!! Вибрати фото", phone.Do("tap Вибрати з галереї"));
            Assert.Contains("Видалити", phone.Do("answer " + Photo()));
            Assert.Contains("з'явиться після перевірки модератором", phone.Do("tap Надіслати"));
            phone.Do("answer OK");
            phone.Do("back");
            screen = phone.Do("tap Відгуки");

            // The new comment is stored disabled and tied to the dress, yet its author sees it
            // with its photo, named after the comment id plus -1.
            var mine = BackEnd.State.Comments.Single(c => c.User == user);
            Assert.False(mine.Enable);
            Assert.Equal(DressId, mine.Product);
            Assert.Contains("Сукня якраз по фігурі", screen);
            Assert.Contains($"<image {mine.Id}-1.png>", screen);
        }

        [Theory]
        [InlineData("Залишити відгук")]
        [InlineData("like")]
        public void Signed_out_writing_or_liking_opens_the_sign_in_prompt(string action)
        {
            using var phone = OpenDressComments();
            phone.Do("tap Відгуки");
            var likes = Likes(IrynaComment);

            // For like, the button is found by its count label. Signed out, either action must
            // open the verification prompt and leave the count unchanged.
            var screen = phone.Do("tap " + (action == "like" ? likes.ToString() : action));

            Assert.Contains("-- popup VerificationPopup --", screen);
            Assert.Equal(likes, Likes(IrynaComment));
        }

        [Fact]
        public void The_popup_sends_no_empty_message_and_no_cancelled_or_removed_photo()
        {
            using var phone = OpenDressComments();
            phone.Do("tap Відгуки");
            phone.Do("tap Залишити відгук");
            var user = SignIn(phone);
            phone.Do("tap Залишити відгук");

            Assert.Contains("\"Надіслати\" is disabled", phone.Do("tap Надіслати"));
            // Backing out of the gallery must leave the popup open with no photo attached.
            phone.Do("tap Вибрати з галереї");
            var screen = phone.Do("back");
            Assert.Contains("-- popup CommentPopup --", screen);
            Assert.DoesNotContain("Видалити", screen);
            phone.Do("tap Вибрати з галереї");
            phone.Do("answer " + Photo());
            // The picked photo is copied into the cache folder, and Single expects the fresh
            // device to hold no other file there. Removing the photo deletes that copy, and
            // nothing reaches the back end before Send.
            var cached = Directory.GetFiles(Xamarin.Essentials.FileSystem.CacheDirectory).Single();
            Assert.DoesNotContain("Видалити", phone.Do("tap Видалити"));
            Assert.False(File.Exists(cached));
            Assert.DoesNotContain(BackEnd.State.Comments, c => c.User == user);

            phone.Do("type Напишіть свій відгук Без фото");
            phone.Do("tap Надіслати");

            var sent = BackEnd.State.Comments.Single(c => c.User == user);
            Assert.Equal("Без фото", sent.Content);
            Assert.Empty(sent.Images);
        }

        [Fact]
        public void A_reply_takes_no_photos_and_its_author_sees_it_under_the_comment()
        {
            using var phone = OpenDressComments();
            phone.Do("tap Відгуки");
            phone.Do("tap Залишити відгук");
            var user = SignIn(phone);

            // The reply popup has the same text field but no gallery button. The stored reply has
            // a Parent and shows once the replies are expanded.
            var screen = phone.Do("tap Відповісти");
            Assert.Contains("-- popup CommentPopup --", screen);
            Assert.DoesNotContain("Вибрати з галереї", screen);
            phone.Do("type Напишіть свій відгук Дякую, візьму M");
            phone.Do("tap Надіслати");
            phone.Do("answer OK");
            phone.Do("back");
            phone.Do("tap Відгуки");
            screen = phone.Do("tap Показати відповіді");

            var reply = BackEnd.State.Comments.Single(c => c.User == user);
            Assert.NotNull(reply.Parent);
            Assert.Contains("Дякую, візьму M", screen);
        }
    }
}
