/*
 * Drives the app through a scripted phone: each test starts one, sends it text commands (back,
 * tab, tap, type, answer, select, link) and checks the screen text each command returns. Many
 * tests then check the result on the back end too, through BackEnd.State or a sign-in with a fresh
 * AppServices. SignUp and StartSignedUp register the user through the app's services before the
 * phone starts, so the app finds an account already made. WaitFor polls the screen for work the
 * app finishes after a delay, and returns whatever shows at its timeout so the assertion that
 * follows reports the failure.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TelnoZa.Device;
using TelnoZa.Models;
using TelnoZa.Views.Behaviors;
using Xamarin.Forms;
using Xunit;

namespace TelnoZa.Tests
{
    /// <summary>Account, sign-in and sign-up, profile, client card, cashback, messages, settings, support and shops, on the device.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Used both for accounts made through the services and as the text typed into password
        /// fields, so a sign-in typed in the app matches an account made by SignUp.
        /// </summary>
        private const string Password = "secret123";

        [Fact]
        public void A_guest_signs_in_sees_the_card_and_messages_and_the_chosen_language_stays_after_a_restart()
        {
            // The account is made before the phone starts, so the app only has to sign in to an
            // existing user.
            var email = SignUp();
            string guest, wrong, signedIn, card, messages, settings, notifications, english, restarted;
            using (var phone = StartTests.StartPhone())
            {
                phone.Do("back");
                guest = phone.Do("tab AccountPage");
                phone.Do("tap Увійти");
                phone.Do("type Електронна пошта " + email);
                // The screen after the wrong password carries the error alert; answer OK dismisses
                // it before the right password is typed into the same field, and the assertions
                // show that typing the password alone leads to the signed-in account page.
                wrong = phone.Do("type Пароль wrongpass1");
                phone.Do("answer OK");
                signedIn = phone.Do("type Пароль " + Password);
                card = phone.Do("tap Картка клієнта");
                phone.Do("back");
                messages = phone.Do("tap Сповіщення");
                phone.Do("back");
                settings = phone.Do("tap Налаштування");
                notifications = phone.Do("tap Push-сповіщення");
                phone.Do("tap Мова");
                phone.Do("select 2");
                // The screen returned by select is not read; the test polls until MainPopup shows,
                // and that screen must already be in English.
                english = WaitFor(phone, "-- popup MainPopup --");
            }
            // Phone.Start rather than StartTests.StartPhone, with no FreshDevice call between the
            // two sessions, so the app restarts on the data the first session left, including the
            // language chosen with select 2.
            using (var phone = Phone.Start())
            {
                // Waits for the tab bar before the tabs are used.
                AfterSplash(phone);
                restarted = phone.Do("tab AccountPage");
                restarted += phone.Do("tab MainCarouselPage");
            }

            // The account number is read from the back end's state to build the texts the card and
            // the messages must show, such as "<barcode CODE_39 {account}: 1024x512>".
            var account = BackEnd.State.Users.Single(x => x.Email == email).AccountNumber;
            Assert.Contains("1. Увійти або зареєструватися", guest);
            Assert.Contains("-- popup VerificationPopup --", guest);
            Assert.Contains("!! Помилка: Невірна електронна пошта або пароль.", wrong);
            Assert.Contains("1. Мої дані", signedIn);
            Assert.Contains("Ірина Шевчук", card);
            Assert.Contains($"<barcode CODE_39 {account}: 1024x512>", card);
            Assert.Contains($"Ваша клієнтська картка №{account}.", messages);
            Assert.Contains("Мова\nУкраїнська", settings);
            Assert.Contains("> activity started: android.settings.APP_NOTIFICATION_SETTINGS", notifications);
            Assert.Contains("1. My details", english);
            Assert.Contains("The summer collection is here", english);
            Assert.Contains("19. Settings", restarted);
            Assert.Contains("1. Women", restarted);
        }

        [Theory]
        [InlineData("І", "0671112233", "new", "!! Помилка: Ім'я занадто коротке")]
        [InlineData("Іван", "067111", "new", "!! Помилка: Невірний номер телефону")]
        [InlineData("Іван", "0671112233", "ivan@mail", "!! Помилка: Введіть коректну адресу електронної пошти")]
        [InlineData("Іван", "0671112233", "demo@shop.example", "!! Помилка: Користувач з такою електронною поштою вже існує.")]
        [InlineData("Іван", "0671112233", "new", "== AccountPage ==\nПрофіль\n1. Мої дані")]
        public void Sign_up_checks_the_fields_and_shows_the_back_ends_error(string name, string phoneNumber, string email, string expected)
        {
            // Each row fills the same six fields; only the row expecting the account page gets
            // through every check and the back end.
            using var phone = StartTests.StartPhone();
            phone.Do("back");
            phone.Do("tab AccountPage");
            phone.Do("tap Реєстрація");

            phone.Do("type Ім'я " + name);
            phone.Do("type Прізвище Франко");
            phone.Do("type +380 (XX) XXX-XX-XX " + phoneNumber);
            phone.Do("type Електронна пошта " + (email == "new" ? BackEnd.NewEmail() : email));
            phone.Do("type Пароль " + Password);
            var screen = phone.Do("type Підтвердіть пароль " + Password);

            Assert.Contains(expected, screen);
        }

        [Fact]
        public void The_phone_mask_fills_in_what_is_typed_and_the_binding_gets_the_masked_number()
        {
            // No phone here: the behavior is attached to a plain Entry bound to a User.
            var user = new User();
            var entry = new Entry { BindingContext = user, Behaviors = { new MaskedBehavior { Mask = "+380 (XX) XXX-XX-XX" } } };
            entry.SetBinding(Entry.TextProperty, "PhoneNumber");

            // The mask has nine X places; "0671112233" fills them as 67, 111, 22, 33, and the
            // assertions show the binding receives "+380 (67) 111-22-33".
            entry.Text = "0671112233";
            var masked = user.PhoneNumber;
            // A digit typed after the mask is full leaves the text unchanged.
            entry.Text = masked + "4";

            Assert.Equal("+380 (67) 111-22-33", masked);
            Assert.Equal(masked, entry.Text);
        }

        [Theory]
        [InlineData("ivan@mail", "!! Помилка: Введіть коректну адресу електронної пошти", false)]
        [InlineData("new", "-- popup PaymentMethodsPopUp --", true)]
        [InlineData("ivan.franko@lviv.store", "-- popup PaymentMethodsPopUp --", true)]
        public void At_checkout_a_guest_registers_with_the_e_mail_and_password_typed_in_the_popup(string email, string expected, bool registered)
        {
            // Resolved before the phone starts, so the same address is typed and later used for
            // the sign-in check.
            email = email == "new" ? BackEnd.NewEmail() : email;
            using var phone = StartTests.StartPhone();
            phone.Do("back");
            phone.Do("link https://store.example/p1021-leather-tote-bag");
            phone.Do("tap Купити");
            phone.Do("answer Додати до кошика");
            phone.Do("tap Перейти до кошика");
            phone.Do("tap Оформити замовлення");
            phone.Do("tap Продовжити як гість");
            phone.Do("type Ім'я Іван");
            phone.Do("type Прізвище Франко");
            phone.Do("type Номер телефону 380671112233");
            phone.Do("tap Місто");
            phone.Do("select 3");
            phone.Do("tap Відділення Нової Пошти");
            phone.Do("select 1");
            // With this option chosen, Оплатити opens RegisterNewUserPopup instead of going
            // straight to payment.
            phone.Do("tap Зареєструвати мене");

            var popup = phone.Do("tap Оплатити");
            phone.Do("type Електронна пошта " + email);
            phone.Do("type Пароль " + Password);
            var screen = phone.Do("tap Надіслати");

            Assert.Contains("-- popup RegisterNewUserPopup --", popup);
            Assert.Contains(expected, screen);
            // A separate AppServices signs in with the popup's e-mail and password: it must
            // succeed only for the rows whose e-mail the app accepted, so a malformed address must
            // leave no account behind.
            Assert.Equal(registered, new AppServices().Auth.SignIn(email, Password).GetAwaiter().GetResult().Succeed);
        }

        [Fact]
        public void A_user_whose_account_is_gone_starts_on_the_home_page()
        {
            var email = BackEnd.NewEmail();
            // SignUp runs in this fresh folder, so what the services store there is what
            // Phone.Start finds.
            BackEnd.FreshDevice();
            SignUp(email);
            // The back end forgets the user while the device still holds its sign-in, so the app
            // starts with credentials it can no longer use.
            BackEnd.State.Users.RemoveAll(u => u.Email == email);

            using var phone = Phone.Start();
            var screen = phone.Show();

            Assert.DoesNotContain("> crash", screen);
            Assert.Contains("[MainCarouselPage]", screen);
        }

        [Fact]
        public void A_forgotten_password_needs_the_e_mail_then_its_reset_is_requested()
        {
            using var phone = StartTests.StartPhone();
            phone.Do("back");
            phone.Do("tab AccountPage");
            phone.Do("tap Увійти");

            // Tapped with the e-mail field still empty, the error comes before any request.
            var noEmail = phone.Do("tap Забули пароль?");
            phone.Do("answer OK");
            phone.Do("type Електронна пошта demo@shop.example");
            phone.Do("tap Забули пароль?");
            // Так confirms the reset; the back end's list of reset requests must then name the
            // address.
            var sent = phone.Do("answer Так");

            Assert.Contains("!! Помилка: Введіть коректну адресу електронної пошти", noEmail);
            Assert.Contains("!! Відновлення пароля: Посилання для відновлення пароля надіслано на вашу пошту", sent);
            Assert.Contains(BackEnd.State.PasswordResetRequests, x => x.ToString().Contains("demo@shop.example"));
        }

        [Theory]
        [InlineData("wrongpass1", "newpass123", "newpass123", "!! Помилка: Щось пішло не так. Спробуйте пізніше")]
        [InlineData(Password, "newpass123", "newpass124", "!! Помилка: Паролі не збігаються")]
        [InlineData(Password, "short", "short", "!! Помилка: Новий пароль має містити щонайменше 8 символів")]
        [InlineData(Password, "newpass123", "newpass123", "== UserInfoPage ==")]
        public void A_password_is_changed_with_the_old_one(string old, string changed, string confirmed, string expected)
        {
            var email = BackEnd.NewEmail();
            // A new e-mail per row, so each row changes the password of its own account.
            using var phone = StartSignedUp(email);
            phone.Do("tap Мої дані");
            phone.Do("tap Пароль");

            phone.Do("type Поточний пароль " + old);
            phone.Do("type Новий пароль " + changed);
            var screen = phone.Do("type Повторіть новий пароль " + confirmed);

            Assert.Contains(expected, screen);
            // The new password signs in only in the row that returns to UserInfoPage; in the
            // others the change was refused (wrong old password, mismatch, fewer than eight
            // characters), so signing in with it fails.
            Assert.Equal(expected.StartsWith("=="), new AppServices().Auth.SignIn(email, changed).GetAwaiter().GetResult().Succeed);
        }

        [Fact]
        public void Clearing_the_first_name_lets_the_profile_be_saved_which_asks_for_the_name()
        {
            using var phone = StartSignedUp(BackEnd.NewEmail());
            phone.Do("tap Мої дані");

            // A type command with no text leaves the first-name field empty.
            phone.Do("type Ім'я");
            var screen = phone.Do("tap Зберегти");

            Assert.Contains("!! Помилка: Вкажіть ім'я", screen);
        }

        [Fact]
        public void The_profile_is_edited_saved_to_the_back_end_and_the_user_logs_out()
        {
            var email = BackEnd.NewEmail();
            using var phone = StartSignedUp(email);
            phone.Do("tap Мої дані");

            phone.Do("type Прізвище Коваль");
            var saved = phone.Do("tap Зберегти");
            phone.Do("answer OK");
            var loggedOut = phone.Do("tap Вийти");

            Assert.Contains("!! Дані оновлено: Зміни успішно збережено", saved);
            // The new last name is checked on the back end's user, not only on the screen.
            Assert.Equal("Коваль", BackEnd.State.Users.Single(x => x.Email == email).LastName);
            Assert.Contains("1. Увійти або зареєструватися", loggedOut);
        }

        [Fact]
        public void A_guest_reads_about_cashback_and_is_asked_to_sign_in_for_it_at_checkout()
        {
            using var phone = StartTests.StartPhone();
            phone.Do("back");
            phone.Do("link https://store.example/p1021-leather-tote-bag");

            // Tapping the price label with its cashback amount opens the cashback page.
            var cashback = phone.Do("tap ₴ 2499 (124₴ кешбек)");
            phone.Do("back");
            phone.Do("tap Купити");
            phone.Do("answer Додати до кошика");
            phone.Do("tap Перейти до кошика");
            var asked = phone.Do("tap Оформити замовлення");
            var signIn = phone.Do("tap Увійти");

            Assert.Contains("== CashbackPage ==", cashback);
            Assert.Contains("Кешбек TelnoZa", cashback);
            // A guest's checkout is stopped by this popup, whose Увійти button leads to
            // SignInPage.
            Assert.Contains("-- popup CashbackAuthorizationAlertPopup --\nУвійдіть або зареєструйтеся, щоб отримувати кешбек за покупки", asked);
            Assert.Contains("== SignInPage ==", signIn);
        }

        [Theory]
        [InlineData("067111", "!! Помилка: Невірний номер телефону", null)]
        [InlineData("0671112233", "!! Дякуємо!: Запит прийнято.", "380671112233")]
        public void Support_shows_the_configured_contacts_and_sends_a_whole_number_for_a_call_back(string number, string expected, string sent)
        {
            using var phone = StartTests.StartPhone();
            phone.Do("back");
            phone.Do("tab AccountPage");
            phone.Do("back");
            var support = phone.Do("tap Підтримка");
            var telegram = phone.Do("tap ic_telegram");
            // Taken before the request, so the count shows whether this test's request reached the
            // back end.
            var before = BackEnd.State.CallbackRequests.Count;

            phone.Do("tap Callback");
            // The phone field uses the same mask as sign-up; 067111 is too short to fill it.
            phone.Do("type +380 (XX) XXX-XX-XX " + number);
            var screen = phone.Do("tap Надіслати");

            Assert.Contains("1. 380441234567", support);
            Assert.Contains("Пн–Нд з 9:00 до 21:00", support);
            Assert.Contains("> Launcher: https://www.t.me/sampleshop", telegram);
            Assert.Contains(expected, screen);
            // The short number must not reach the back end; the full one adds one request.
            Assert.Equal(sent == null ? before : before + 1, BackEnd.State.CallbackRequests.Count);
            // The request carries digits only: "+380 (67) 111-22-33" is sent as 380671112233.
            if (sent != null) Assert.Contains(sent, BackEnd.State.CallbackRequests.Last().ToString());
        }

        [Theory]
        [InlineData("Львів", "1. Львів, пл. Ринок, 8\n", "ТЦ «Ринок»")]
        [InlineData("", "5. Харків, вул. Сумська, 40", "ТРЦ «Лівобережний»")]
        public void Shops_are_pins_found_by_city_and_a_shop_shows_its_details_and_asks_before_calling(string search, string found, string first)
        {
            using var phone = StartTests.StartPhone();
            phone.Do("back");
            phone.Do("tab AccountPage");
            phone.Do("back");
            var pins = phone.Do("tap Магазини");

            // Searching Харків first and waiting for its result means the next search changes a
            // list already shown, so WaitFor can tell when the second search is done.
            phone.Do("type Пошук за містом Харків");
            WaitFor(phone, "1. Харків, вул. Сумська, 40");
            // TrimEnd turns the empty-search row into "type Пошук за містом" with no text,
            // clearing the field so every shop is listed and Харків comes fifth.
            phone.Do(("type Пошук за містом " + search).TrimEnd());
            var list = WaitFor(phone, found);
            var details = phone.Do("select 1");
            // Takes the first line of the details that starts with "1. 380", drops the "1. "
            // numbering with [3..] and taps that phone number.
            var asked = phone.Do($"tap {details.Split('\n').First(x => x.StartsWith("1. 380"))[3..]}");
            var declined = phone.Do("answer Ні");

            Assert.Contains("<pin ТЦ «Ринок»: Львів, пл. Ринок, 8>", pins);
            Assert.Contains(found, list);
            Assert.Contains(first + "\n1. Пн–Пт: 10:00–21:00", details);
            Assert.Contains("!! Дзвінок: Зателефонувати за цим номером? <Так> <Ні>", asked);
            // Lines starting with "> " report an activity or launcher call, so none after Ні means
            // no call was placed.
            Assert.DoesNotContain("> ", declined);
        }

        [Theory]
        [InlineData("Публічний договір", "<web https://drive.google.com/viewerng/viewer?embedded=true&url={api}%2Fmedia%2Fdocs%2Foffer-agreement.pdf>")]
        [InlineData("Співпраця", "<web https://shop.example/cooperation?for_app=1>")]
        [InlineData("Про бренд", "<web https://shop.example/about-us/?for_app=1>")]
        public void The_agreement_from_the_configuration_and_the_shops_pages_open_in_a_web_view(string item, string expected)
        {
            using var phone = StartTests.StartPhone();
            phone.Do("back");
            phone.Do("tab AccountPage");
            phone.Do("back");

            var screen = phone.Do("tap " + item);

            Assert.Contains($"== {(item == "Публічний договір" ? "ContractPage" : "WebViewPage")} ==\n{item}", screen);
            // {api} becomes the escaped address of the test back end, which BackEnd.Start puts in
            // TELNOZA_API_URL.
            Assert.Contains(expected.Replace("{api}", Uri.EscapeDataString(Environment.GetEnvironmentVariable("TELNOZA_API_URL"))), screen);
        }

        // A new user, signed up through the app's services (in the data folder that is current then).
        private static string SignUp(string email = null)
        {
            // A caller's e-mail lets a test look up or remove that exact user afterwards; the test
            // stops at once if the back end refuses the sign-up.
            email ??= BackEnd.NewEmail();
            var user = new User { FirstName = "Ірина", LastName = "Шевчук", Email = email, PhoneNumber = "380501234567" };
            Assert.True(new AppServices().Auth.RegisterNew(user, Password).GetAwaiter().GetResult().Succeed);
            return email;
        }

        // A fresh device whose user has just signed up, on the account tab.
        private static Phone StartSignedUp(string email)
        {
            // The order matters: the new folder comes first, then the sign-up stores its data
            // there, and only then does the app start and read it.
            BackEnd.FreshDevice();
            SignUp(email);
            var phone = Phone.Start();
            phone.Do("back");
            phone.Do("tab AccountPage");
            return phone;
        }

        /// <summary>
        /// The tab bar appears only once the splash is over.
        /// </summary>
        private static string AfterSplash(Phone phone) => WaitFor(phone, "Tabs: ");

        // Work the app does after a delay of its own (the splash, the shops' search): the screen once it shows the text.
        private static string WaitFor(Phone phone, string text)
        {
            // Polls every 100 ms for at most 10 seconds.
            var watch = Stopwatch.StartNew();
            var screen = phone.Show();
            while (!screen.Contains(text) && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(100);
                screen = phone.Show();
            }
            return screen;
        }
    }
}
