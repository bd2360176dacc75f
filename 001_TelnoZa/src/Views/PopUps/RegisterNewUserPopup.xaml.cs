/*
 * Defines a popup page from the Rg popup library whose code-behind does nothing beyond building
 * the layout declared in its XAML.
 */
using FFImageLoading.Svg.Forms;
using Plugin.FirebasePushNotification;
using Prism.DryIoc;
using Prism.Ioc;
using Rg.Plugins.Popup.Pages;
using SkiaSharp;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using TelnoZa.Extentions;
using Prism.AppModel;
using TelnoZa.Services;
using TelnoZa.Views.Controls;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterNewUserPopup : PopupPage
    {
        public RegisterNewUserPopup()
        {
            // Builds the controls declared in the paired XAML, compiled at build time per the
            // class attribute; named elements are null until this call returns.
            InitializeComponent();
        }

    }
}
