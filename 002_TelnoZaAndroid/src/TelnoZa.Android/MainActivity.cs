using Android.App;
using Android.OS;
using Prism;
using Prism.Ioc;
using TelnoZa.Contracts;
using TelnoZa.Droid.Implementations;

namespace TelnoZa.Droid
{
    [Activity(Label = "TelnoZa", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true)]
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
            StatusBarHeight = (int)(24 * density);
            SoftKeysHeight = (int)(48 * density);

            Rg.Plugins.Popup.Popup.Init(this);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App(new AndroidInitializer()));
        }

        public override void OnBackPressed()
        {
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }
    }

    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<INative, Native_Android>();
            containerRegistry.RegisterSingleton<ISettingsHelper, SettingsHelper_Droid>();
            containerRegistry.RegisterSingleton<ILocalize, Localize_Android>();
            containerRegistry.RegisterSingleton<INativeThread, NativeThread_Android>();
            containerRegistry.RegisterSingleton<INativeReflection, NativeReflection_Android>();
        }
    }
}
