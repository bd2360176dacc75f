/*
 * Keeps this tabbed page's selected child in step with its view model. Children whose binding
 * context implements IInitialize are initialized once, with empty parameters. Each new binding
 * context gets this page's PropertyChanged handler, and a PageIndex change selects that child.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Prism.Navigation;
using TelnoZa.ViewModels;
using TelnoZa.Views.Controls;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainCarouselPage : ExtendedTabbedPage
    {
        /// <summary>
        /// Keeps the previous context so its handler can be detached; otherwise the old view model
        /// would still switch tabs.
        /// </summary>
        private object _oldBindingContext;

        public MainCarouselPage()
        {
            InitializeComponent();

            foreach (var page in Children)
                if (page.BindingContext is IInitialize initialize)
                    initialize.Initialize(new Prism.Navigation.NavigationParameters());
        }

        /// <summary>
        /// An out-of-range index gives null from ElementAtOrDefault, so the current page stays
        /// unchanged.
        /// </summary>
        public void SendCurrentPageChanged(int index)
        {
            var currentPage = Children.ElementAtOrDefault(index);

            if (currentPage != null)
                CurrentPage = currentPage;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (_oldBindingContext is INotifyPropertyChanged oldViewModel)
                oldViewModel.PropertyChanged -= OnBindingContextPropertyChanged;

            if (BindingContext is INotifyPropertyChanged newViewModel)
                newViewModel.PropertyChanged += OnBindingContextPropertyChanged;

            _oldBindingContext = BindingContext;
        }

        private void OnBindingContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MainCarouselPageViewModel.PageIndex))
            {
                // A context of another type gives -1, which the range check rejects, as does
                // PageIndex 3 with three children.
                var pageIndex = (BindingContext as MainCarouselPageViewModel)?.PageIndex ?? -1;

                if (pageIndex >= 0 && pageIndex < Children.Count)
                {
                    var page = Children.ElementAtOrDefault(pageIndex);

                    if (page != null)
                        CurrentPage = page;
                }
            }
        }
    }
}
