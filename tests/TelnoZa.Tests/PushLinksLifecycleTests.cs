/*
 * Exercises the started phone from outside. It covers push messages, deep links with and without
 * network, the splash screen holding a link or a push until it ends, device registration on
 * resume, the configuration call and the log file at start, and a failed API call. The helpers
 * prepare a fresh device folder before each start and sign a user up into it when asked. WaitFor
 * polls for results that come after a command returns, and Requests follows HttpClient's
 * diagnostics to see which paths were called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ShopApi;
using TelnoZa.Device;
using TelnoZa.Models;
using TelnoZa.Services;
using Xamarin.Essentials;
using Xunit;

namespace TelnoZa.Tests
{
    /// <summary>Push messages, deep links, no network, the app's lifecycle and its log, on the device.</summary>
    public class PushLinksLifecycleTests
    {
        [Fact]
        public void A_push_shows_its_alert_and_opens_the_account_and_a_link_waits_for_the_network()
        {
            using var phone = StartTests.StartPhone();
            phone.Do("back");

            // Signed out, a push shows its title and body as an alert and opens the account page.
            var pushed = phone.Do("push {\"title\":\"Знижки\",\"body\":\"Лише сьогодні -20%\"}");
            phone.Do("answer OK");
            phone.Do("back");
            phone.Do("network off");
            // Offline, the link opens the connection popup, and a retry while still offline keeps
            // it. Once the network is on, the retry loads the product.
            var offline = phone.Do("link https://store.example/p1001");
            var stillOffline = phone.Do("tap RetryButton");
            phone.Do("network on");
            var online = phone.Do("tap RetryButton");

            Assert.Contains("!! Знижки: Лише сьогодні -20%", pushed);
            Assert.Contains("== AccountPage ==", pushed);
            Assert.Contains("-- popup ConnectionErrorPopUp --", offline);
            Assert.Contains("-- popup ConnectionErrorPopUp --", stillOffline);
            Assert.DoesNotContain("ConnectionErrorPopUp", online);
            Assert.Contains("== ProductPage ==", online);
            Assert.Contains("Сукня міді з поясом", online);
        }

        [Theory]
        [InlineData("https://store.example/c-zhinkam", "== SubSearchPage ==")]
        [InlineData("https://store.example/c-sukni", "== CategoryProductsPage ==")]
        [InlineData("https://store.example/sale", "== Розпродаж ==")]
        [InlineData("https://store.example/novelty", "== Новинки ==")]
        [InlineData("https://store.example/p99999", "!! Помилка: Щось пішло не так. Спробуйте пізніше")]
        public void A_link_opens_what_it_names(string link, string expected)
        {
            using var phone = StartTests.StartPhone();
            phone.Do("back");

            // Category links open the sub-search or the category list, the sale and novelty links
            // open those tabs, and a product id the back end lacks gives the error alert.
            var screen = phone.Do("link " + link);

            Assert.Contains(expected, screen);
        }

        [Fact]
        public void The_activity_gets_the_links_its_intent_filter_takes_and_no_other()
        {
            using var phone = StartTests.StartPhone();
            phone.Do("back");

            var opened = phone.Do("link https://store.example/p1001-belted-midi-dress");
            phone.Do("back");
            // A host outside the intent filter reaches no app, so the product page does not open.
            var other = phone.Do("link https://other.example/x");

            Assert.Contains("== ProductPage ==", opened);
            Assert.Contains("Сукня міді з поясом", opened);
            Assert.Contains("> no app opens https://other.example/x", other);
            Assert.DoesNotContain("ProductPage", other);
        }

        [Theory]
        [InlineData("https://store.example/p1001/")]
        [InlineData("https://store.example/about")]
        public void A_link_the_app_does_not_accept_does_nothing(string link)
        {
            using var phone = StartTests.StartPhone();
            // The screen after the first back is the baseline, and the link must leave it
            // unchanged.
            var before = phone.Do("back");

            var screen = phone.Do("link " + link);

            Assert.Equal(before, screen);
        }

        [Theory]
        [InlineData("link https://store.example/p1001", "== ProductPage ==")]
        [InlineData("link https://store.example/sale", "Tabs: Рекомендації | Новинки | [Розпродаж]")]
        [InlineData("push {\"title\":\"Т\",\"body\":\"Б\"}", "== AccountPage ==")]
        public void During_the_splash_a_link_or_a_push_is_kept_for_after_it(string command, string expected)
        {
            using var phone = StartOnSplash();

            // The command returns while the splash is still shown. The link or push it carried is
            // handled once the splash has gone.
            var during = phone.Do(command);
            var after = AfterSplash(phone);

            Assert.Contains("== CustomSplashPage ==", during);
            Assert.Contains(expected, after);
        }

        [Fact]
        public void After_the_splash_the_main_tabs_are_the_app_and_a_link_opens_there()
        {
            using var phone = StartOnSplash();
            AfterSplash(phone);

            var screen = phone.Do("link https://store.example/c-zhinkam");

            Assert.Contains("== SubSearchPage ==", screen);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Opening_a_push_signed_in_shows_the_notifications(bool splash)
        {
            // The sign-up writes into the fresh device folder before the phone starts, so a push
            // then opens the notifications page instead of the account page.
            Action signUp = () => SignUpAsync().GetAwaiter().GetResult();
            using var phone = splash ? StartOnSplash(signUp) : StartSignedUp(signUp);

            var screen = phone.Do("push {\"title\":\"Т\",\"body\":\"Б\"}");
            if (splash) screen = AfterSplash(phone);

            Assert.Contains("== NotificationsPage ==", screen);
        }

        [Fact]
        public void A_token_refresh_and_a_resume_register_the_device_with_its_user()
        {
            string userId = null;
            var token = "token-" + Guid.NewGuid().ToString("N");
            // The device record registered at start is captured and then removed from the back
            // end. Resuming must add a record with the same DeviceId again. The captured record
            // shows that the start sent the given token, the user's id and type 1.
            using var phone = StartSignedUp(() => userId = SignUpAsync().GetAwaiter().GetResult(), token);
            var deviceId = Preferences.Get("DeviceId", string.Empty);
            var registered = FindDevice(deviceId);
            lock (BackEnd.State) BackEnd.State.Devices.Remove(registered);

            phone.Do("pause");
            phone.Do("resume");

            Assert.Equal(token, registered.NotificationToken);
            Assert.Equal(userId, registered.ClientId);
            Assert.Equal(1, registered.Type);
            Assert.True(WaitFor(() => FindDevice(deviceId) != null), "the resumed app did not register the device again");
        }

        [Fact]
        public void The_start_reads_the_configuration_for_the_icon_and_logs_where_nlog_config_says()
        {
            var root = BackEnd.FreshDevice();
            // The observer subscribes before the phone starts, so it sees the configuration call
            // made at start.
            using var requests = new Requests();
            using var phone = Phone.Start();
            // Logs go under the folder the fresh device returns, and one of them must mention the
            // devices POST call.
            var logs = Path.Combine(root, "share", "TelnoZa", "logs");

            Assert.True(WaitFor(() => requests.Seen("/_common/configuration")), "the start did not read the configuration");
            Assert.Contains(Directory.GetFiles(logs, "*.log").Select(Read), text => text.Contains("_common/devices, POST"));
        }

        [Fact]
        public async Task A_failed_call_with_the_network_on_returns_its_error_without_the_popup()
        {
            BackEnd.FreshDevice();
            // With network access set to Internet, a call to this local address fails and comes
            // back in the response with a non-blank Errors.
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            var api = new BaseAPI(new HttpClient(), new LogService());

            var response = await api.SendAsync("http://127.0.0.1:9/_common/configuration");

            Assert.False(response.Succeed);
            Assert.False(string.IsNullOrWhiteSpace(response.Errors));
        }

        // A new data folder: the first start downloads the splash image, the second shows it.
        private static Phone StartOnSplash(Action beforeStart = null)
        {
            // beforeStart runs before the first start, so what it writes is there for both starts.
            // The first phone only waits, up to the WaitFor default, for the splash image in the
            // app data folder and is then disposed.
            BackEnd.FreshDevice();
            beforeStart?.Invoke();
            using (Phone.Start())
            {
                Assert.True(WaitFor(() => File.Exists(Path.Combine(FileSystem.AppDataDirectory, "splash_image"))), "no splash image");
            }
            return Phone.Start();
        }

        private static Phone StartSignedUp(Action signUp, string pushToken = "device-push-token")
        {
            BackEnd.FreshDevice();
            // The device registration carries pushToken, as the resume test checks.
            signUp();
            return Phone.Start(pushToken);
        }

        private static string AfterSplash(Phone phone)
        {
            // The wait's result is ignored: after a timeout the current screen is returned anyway,
            // and the caller's asserts decide.
            WaitFor(() => !phone.Show().Contains("== CustomSplashPage =="));
            return phone.Do("show");
        }

        // Signs a new user up in the device's data folder, as the app keeps it; returns the user's id.
        private static async Task<string> SignUpAsync()
        {
            var app = new AppServices();
            var user = new User { FirstName = "Ivan", LastName = "Petrenko", Email = BackEnd.NewEmail(), PhoneNumber = "380501234567" };
            // The app's own services put the user and session where the app keeps them, and
            // InitAsync then loads the profile that gives the id.
            var response = await app.Auth.RegisterNew(user, "secret123");
            Assert.True(response.Succeed, response.Errors);
            await app.Profile.InitAsync();
            return app.Profile.UserId;
        }

        private static DeviceData FindDevice(string deviceId)
        {
            // Reads under the lock on BackEnd.State and gives null when no record has the id.
            lock (BackEnd.State) return BackEnd.State.Devices.FirstOrDefault(d => d.DeviceId == deviceId);
        }

        private static string Read(string path)
        {
            // FileShare.ReadWrite lets a log be read while the logger may still hold it open for
            // writing.
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(stream).ReadToEnd();
        }

        // The paths of the HTTP calls the app makes, seen through HttpClient's diagnostics.
        private sealed class Requests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
        {
            private readonly List<IDisposable> _subscriptions = new List<IDisposable>();
            private readonly List<string> _paths = new List<string>();

            public Requests() => _subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this));

            public bool Seen(string path)
            {
                lock (_paths) return _paths.Contains(path);
            }

            public void OnNext(DiagnosticListener listener)
            {
                // Only HttpClient's handler listener is followed, and its subscription is kept so
                // it can be disposed with the rest.
                if (listener.Name == "HttpHandlerDiagnosticListener") lock (_subscriptions) _subscriptions.Add(listener.Subscribe(this));
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                // The event's payload carries the message in a property named Request, which is
                // read by reflection, and only the path is kept.
                if (value.Key == "System.Net.Http.Request" && value.Value?.GetType().GetProperty("Request")?.GetValue(value.Value) is HttpRequestMessage request)
                    lock (_paths) _paths.Add(request.RequestUri.AbsolutePath);
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }

            public void Dispose()
            {
                lock (_subscriptions) _subscriptions.ForEach(x => x.Dispose());
            }
        }

        /// <summary>
        /// Polls every 100 ms until the condition holds. Past the limit, 8000 ms by default, it
        /// returns false without a last check, after about 80 polls.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int milliseconds = 8000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds) return false;
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
