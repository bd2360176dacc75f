/*
 * Declares a Xamarin.Forms content page whose constructor only builds its XAML-declared layout.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using TelnoZa.ViewModels;

namespace TelnoZa.Views.Pages
{
    public partial class RecommendationPage : ContentPage
    {
        public RecommendationPage()
        {
            // Without this call the page shows no content.
            InitializeComponent();
        }
    }
}
