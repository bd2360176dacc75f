/*
 * Bundles the tapped view, the item it belongs to and the enclosing row view into one command
 * parameter.
 */
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class CollectionItemClickedParameter<T>
    {
        public View Sender { get; set; }
        public T Item { get; set; }
        public View RootView { get; set; }
        public CollectionItemClickedParameter(View sender, T item, View rootView)
        {
            Sender = sender;
            Item = item;
            RootView = rootView;
        }
    }
}
