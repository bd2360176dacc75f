using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelnoZa.ViewModels;

namespace TelnoZa.Views.Pages
{
    public partial class OrderPage : ContentPage
    {
        private void InitializeComponent()
        {
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, new Xamarin.Forms.Internals.NameScope());
            Xamarin.Forms.Internals.NameScope.GetNameScope(this).RegisterName("this", this);
            BuildLayout();
        }

        private void BuildLayout()
        {
            var backButton = new Button();
            backButton.SetBinding(Button.CommandProperty, nameof(OrderPageViewModel.BackCommand));

            var numberLabel = new Label();
            numberLabel.SetBinding(Label.TextProperty, "Order.Number");

            var statusLabel = new Label();
            statusLabel.SetBinding(Label.TextProperty, nameof(OrderPageViewModel.OrderStatus));

            var createdAtLabel = new Label();
            createdAtLabel.SetBinding(Label.TextProperty, "Order.CreatedAt");

            var itemsTotalLabel = new Label();
            itemsTotalLabel.SetBinding(Label.TextProperty, "Order.ItemsTotal");

            var paidLabel = new Label();
            paidLabel.SetBinding(Label.TextProperty, "Order.Payment.Paid");

            var totalLabel = new Label();
            totalLabel.SetBinding(Label.TextProperty, "Order.Total");

            var warehouseLabel = new Label();
            warehouseLabel.SetBinding(Label.TextProperty, "Order.ShippingAddress.WarehouseName");

            var trackingNumberLabel = new Label();
            trackingNumberLabel.SetBinding(Label.TextProperty, "Order.Shipment.TrackingNumber");

            var copyTrackingNumberButton = new Button();
            copyTrackingNumberButton.SetBinding(Button.CommandProperty, nameof(OrderPageViewModel.CopyTTNCommand));

            var itemsCountLabel = new Label();
            itemsCountLabel.SetBinding(Label.TextProperty, "Order.Items.Count");

            var itemsView = new CollectionView();
            itemsView.SetBinding(ItemsView.ItemsSourceProperty, "Order.Items");
            itemsView.ItemTemplate = new DataTemplate(new OrderItemTemplate { root = this, parentValues = new object[] { itemsView, this } }.LoadDataTemplate);

            Content = new StackLayout
            {
                Children =
                {
                    backButton,
                    numberLabel,
                    statusLabel,
                    createdAtLabel,
                    itemsTotalLabel,
                    paidLabel,
                    totalLabel,
                    warehouseLabel,
                    trackingNumberLabel,
                    copyTrackingNumberButton,
                    itemsCountLabel,
                    itemsView
                }
            };
        }
    }
}
