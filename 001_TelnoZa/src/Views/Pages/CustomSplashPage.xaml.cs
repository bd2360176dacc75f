/*
 * XAML content page whose markup is compiled into the assembly at build time, not parsed at
 * runtime.
 */
namespace TelnoZa.Views.Pages
{
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using Xamarin.Forms.Xaml;

    [XamlFilePath("Views/Pages/CustomSplashPage.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomSplashPage : ContentPage
    {
        public CustomSplashPage()
        {
            // Named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
