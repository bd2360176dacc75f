/*
 * Grid-based view whose content is declared in XAML compiled at build time; the code-behind only
 * builds that markup when constructed.
 */
using FlexiMvvm;
using TelnoZa.Models;
using TelnoZa.ViewModels;
using TelnoZa.Views;
using System.Linq.Expressions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UIControls = Xamarin.Forms;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FiltersPageContent : Grid
    {
        public FiltersPageContent()
        {
            // Named child elements stay null until this call assigns them, so any code touching
            // them must come after it.
            InitializeComponent();
        }
    }
}
