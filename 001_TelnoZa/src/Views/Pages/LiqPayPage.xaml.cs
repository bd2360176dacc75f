/*
 * Relays a web view's navigation events to the bound view model, which observes finished
 * navigations and may cancel pending ones.
 */
using TelnoZa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
	[XamlCompilation ( XamlCompilationOptions.Compile )]
	public partial class LiqPayPage : ContentPage
	{
		private LiqPayPageViewModel vm => BindingContext as LiqPayPageViewModel;

		public LiqPayPage ()
		{
			InitializeComponent ();
		}

		void WebView_Navigated ( object sender ,  WebNavigatedEventArgs e )
		{
			vm?.OnNavigated ( e.Url );
		}

		void WebView_Navigating ( object sender ,  WebNavigatingEventArgs e )
		{
			// Stays false when no view model is bound, so navigation proceeds.
			bool cancel = false;

			vm?.OnNavigating ( e.Url ,  out cancel );

			e.Cancel = cancel;
		}
	}
}
