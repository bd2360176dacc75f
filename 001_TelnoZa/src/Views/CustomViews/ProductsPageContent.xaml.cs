/*
 * Scrolls the products list to its first item once, on Android, when a newly assigned items source
 * first resets. PropertyChanging detaches the handler from the outgoing source, PropertyChanged
 * attaches it to the incoming one, and the handler removes itself after that first Reset.
 */
using MvvmHelpers;
using System.ComponentModel;
using TelnoZa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ProductsPageContent : Grid
  {
    public ProductsPageContent()
    {
      InitializeComponent();
    }

    private void CollectionView_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "ItemsSource")
      {
        // Sources that raise no change notifications, such as plain lists, are skipped, so no
        // scroll happens for them.
        if (products.ItemsSource is System.Collections.Specialized.INotifyCollectionChanged source && Device.RuntimePlatform == Device.Android)
        {
          source.CollectionChanged += Products_CollectionChanged;
        }
      }
    }

    private void CollectionView_PropertyChanging(object sender, PropertyChangingEventArgs e)
    {
      if (e.PropertyName == "ItemsSource")
      {
        // ItemsSource still holds the outgoing source here; removing a handler that was never
        // attached, as off Android, does nothing.
        if (products.ItemsSource is System.Collections.Specialized.INotifyCollectionChanged source)
        {
          source.CollectionChanged -= Products_CollectionChanged;
        }
      }
    }

    private void Products_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Scroll when products collection was changed
      // Only called in first time after appearing in Android
      if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
      {
        products.ScrollTo(0, position: ScrollToPosition.Start, animate: false);

        // Unsubscribing makes the scroll happen once per source; later Resets keep the scroll
        // position until ItemsSource is replaced.
        if (products.ItemsSource is System.Collections.Specialized.INotifyCollectionChanged source)
        {
          source.CollectionChanged -= Products_CollectionChanged;
        }
      }
    }
  }
}
