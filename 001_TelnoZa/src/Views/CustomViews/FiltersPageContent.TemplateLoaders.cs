/*
 * Holds the panel's named element fields and two small loader classes. Each loader keeps the panel
 * in root and builds one item view on demand: either the price view or the default filter item
 * view.
 */
namespace TelnoZa.Views
{
    public partial class FiltersPageContent
    {
        private FiltersPageContent filtersContent;
        private global::TelnoZa.Views.Controls.NavigationBar NavBar;
        private global::Xamarin.Forms.Image NavBarImage;
        private global::Xamarin.Forms.Grid busy_container;
        private global::Xamarin.Forms.CollectionView CategoryList;

        private sealed class PriceTemplateLoader
        {
            internal object[] parentValues;
            internal FiltersPageContent root;

            internal object LoadDataTemplate() => root.CreatePriceFilterView();
        }

        private sealed class DefaultTemplateLoader
        {
            internal object[] parentValues;
            internal FiltersPageContent root;

            internal object LoadDataTemplate() => root.LoadFilterItemTemplate();
        }
    }
}
