using System.ComponentModel;
using TelnoZa.ViewModels;
using TelnoZa.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractPage : ContentPage
    {
        public ContractPage()
        {
            InitializeComponent();

            // Subscribing must come after InitializeComponent, because webView is created there;
            // the handler then sees every property change on the view.
            webView.PropertyChanged += WebView_PropertyChanged;

        }

        /// <summary>
        /// Marks the page's view model busy while the web view starts loading a page.
        /// </summary>
        private void WebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            (BindingContext as ContractPageViewModel).IsBusy = true;
        }

        private void WebView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PDFWebView webview = sender as PDFWebView;

            if (webview is not null)
            {
                if (!string.IsNullOrWhiteSpace(webview.Url))
                {
                    // Reload runs only when the Url property itself changed and the new value is
                    // not blank; changes to any other property are ignored.
                    if (e.PropertyName == nameof(webview.Url))
                        webview.Reload();
                }
            }

        }

        private void WebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            var vm = BindingContext as ContractPageViewModel;
            if (vm is not null)
            {
                // Clears the busy flag that WebViewNavigating set; if the binding context is not a
                // ContractPageViewModel, nothing happens.
                vm.IsBusy = false;
            }
        }
    }
}
