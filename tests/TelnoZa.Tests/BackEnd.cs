/*
 * Sets up the back end and the device environment the tests share. A module initializer gives a
 * fresh data folder, starts one ShopApi server on a port the OS picks and publishes its address in
 * TELNOZA_API_URL before any test runs. FreshDevice repoints the environment variables the app's
 * storage reads to new temporary folders, so what is stored after that call does not mix with
 * earlier tests. AppServices builds the app's service graph by hand for tests that call services
 * without the UI.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using ShopApi;
using TelnoZa.Services;

namespace TelnoZa.Tests
{
    /// <summary>
    /// Starts ShopApi once for the test run on a free port of 127.0.0.1 and points the app at it;
    /// each test gets the app's data folders fresh with <see cref="FreshDevice"/>.
    /// </summary>
    public static class BackEnd
    {
        public static Microsoft.AspNetCore.Builder.WebApplication Server { get; private set; }

        /// <summary>
        /// The live state of the running server; tests both read it and change it, such as removing
        /// a user.
        /// </summary>
        public static ShopState State => ShopApiServer.State(Server);

        [ModuleInitializer]
        internal static void Start()
        {
            // Done before the server starts, so the data variables are set from the start of the
            // run.
            FreshDevice();
            // Port 0 asks the OS for a free port; the real one is known only once the server is
            // bound, which is why Address is read after StartAsync.
            Server = ShopApiServer.Create("http://127.0.0.1:0");
            Server.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("TELNOZA_API_URL", ShopApiServer.Address(Server));
        }

        /// <summary>New empty folders for Preferences, SecureStorage, the app's files and its log.</summary>
        public static string FreshDevice()
        {
            // A new GUID per call, so every device gets its own root under the temp folder.
            var root = Path.Combine(Path.GetTempPath(), "telnoza-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TELNOZA_DATA_DIR", Path.Combine(root, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
            // Only the share folder is created here; data and config are just named.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(root, "share")).FullName);
            return root;
        }

        /// <summary>
        /// 32 hex digits from a new GUID, so each address is new to the back end.
        /// </summary>
        public static string NewEmail() => $"user{Guid.NewGuid():N}@example.com";
    }

    /// <summary>The app's services wired as the app's RegisterTypes wires them.</summary>
    public class AppServices
    {
        public AppServices()
        {
            TelnoZa.Extentions.Extending.TrySetCulture("uk");
            Log = new LogService();
            // AuthClient is built without Auth and Api with it: Auth needs its client first, and
            // Api needs Auth, which forces this order.
            AuthClient = new BaseAPI(new HttpClient(), Log);
            Auth = new AuthService(Log, AuthClient);
            Api = new BaseAPI(new HttpClient(), Log, Auth);
            Profile = new ProfileService(Log, Api, Auth);
            Config = new ConfigService(Log, Api);
            Shops = new ShopsService(Log, Api);
            // Products takes Shops, and Orders takes Products, Profile and Config, so these lines
            // follow that order of dependencies.
            Products = new ProductsService(Log, Shops, Api);
            Orders = new OrderService(Api, Profile, Products, Auth, Config, Log);
            Wishlist = new WishlistService(Log, Api, Profile, Products, Auth);
            Filters = new FiltersService(Log, Api);
            Comments = new CommentsService(Profile, Log, Api);
            Categories = new CategoriesService(Log, Api);
        }

        public LogService Log { get; }
        public BaseAPI AuthClient { get; }
        public AuthService Auth { get; }
        public BaseAPI Api { get; }
        public ProfileService Profile { get; }
        public ConfigService Config { get; }
        public ShopsService Shops { get; }
        public ProductsService Products { get; }
        public OrderService Orders { get; }
        public WishlistService Wishlist { get; }
        public FiltersService Filters { get; }
        public CommentsService Comments { get; }
        public CategoriesService Categories { get; }
    }
}
