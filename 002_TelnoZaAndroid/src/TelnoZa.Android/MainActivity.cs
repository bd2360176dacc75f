/*
 * Starts the Android app, opening on launch and for https links to the app's host. It records
 * pixel heights of the system bars, sets up push notifications, popups and Xamarin.Forms, then
 * loads App with the platform services that AndroidInitializer registers. New intents also reach
 * the push plugin, and the back button goes to the popup library first.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Plugin.FirebasePushNotification;
using Prism;
using Prism.Ioc;
using TelnoZa.Contracts;
using TelnoZa.Droid.Implementations;

namespace TelnoZa.Droid
{
    /// <summary>
    /// With SingleTop, a link or notification opened while this activity is on top arrives through
    /// OnNewIntent instead of creating a new instance.
    /// </summary>
    [Activity(Label = "TelnoZa", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = "store.example")]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Heights in pixels of the system bars, read by Native_Android.
        /// </summary>
        public static int SoftKeysHeight { get; private set; }
        public static int StatusBarHeight { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var density = Resources.DisplayMetrics.Density;
            // These heights are not measured: fixed dp values are scaled by the screen density.
            // For example, density 2.75 gives 66 and 132 pixels.
            StatusBarHeight = (int)(24 * density);
            SoftKeysHeight = (int)(48 * density);

            // Push and popup setup run before Forms.Init and LoadApplication. ProcessIntent runs
            // only afterwards, so the launching intent is handled once App has been created.
            FirebasePushNotificationManager.Initialize(this, false);
            Rg.Plugins.Popup.Popup.Init(this);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App(new AndroidInitializer()));
            FirebasePushNotificationManager.ProcessIntent(this, Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            FirebasePushNotificationManager.ProcessIntent(this, intent);
        }

        public override void OnBackPressed()
        {
            // Hands base.OnBackPressed to the popup library, which calls it only when no popup
            // takes the back press.
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }
    }

    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Each platform service is a single shared instance, resolved by Prism's container
            // wherever the shared code asks for its interface.
            containerRegistry.RegisterSingleton<INative, Native_Android>();
            containerRegistry.RegisterSingleton<ISettingsHelper, SettingsHelper_Droid>();
            containerRegistry.RegisterSingleton<ILocalize, Localize_Android>();
            containerRegistry.RegisterSingleton<INativeThread, NativeThread_Android>();
            containerRegistry.RegisterSingleton<INativeReflection, NativeReflection_Android>();
        }
    }
}
