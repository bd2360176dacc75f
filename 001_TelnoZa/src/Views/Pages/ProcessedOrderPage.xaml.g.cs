using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    public partial class ProcessedOrderPage : ContentPage
    {
        private void InitializeComponent()
        {
            var supportButton = new Button { StyleId = "SupportButton" };
            supportButton.SetBinding(Button.CommandProperty, "GoSupportCommand");

            var numberLabel = new Label();
            numberLabel.SetBinding(Label.TextProperty, "Order.Number");

            var createdAtLabel = new Label();
            createdAtLabel.SetBinding(Label.TextProperty, "Order.CreatedAt");

            var itemsTotalLayout = new StackLayout();
            itemsTotalLayout.SetBinding(VisualElement.IsVisibleProperty, "IsCard");
            var itemsTotalLabel = new Label();
            itemsTotalLabel.SetBinding(Label.TextProperty, "Order.ItemsTotal");
            itemsTotalLayout.Children.Add(itemsTotalLabel);

            var totalLayout = new StackLayout();
            totalLayout.SetBinding(VisualElement.IsVisibleProperty, "IsCard");
            var totalLabel = new Label();
            totalLabel.SetBinding(Label.TextProperty, "Order.Total");
            totalLayout.Children.Add(totalLabel);

            var cashbackLabel = new Label();
            cashbackLabel.SetBinding(Label.TextProperty, "Order.Cashback.AccrualFunds");
            cashbackLabel.SetBinding(VisualElement.IsVisibleProperty, "IsRegisteredUser");

            var registeredLayout = new StackLayout();
            registeredLayout.SetBinding(VisualElement.IsVisibleProperty, "IsRegisteredUser");

            var ordersButton = new Button { StyleId = "OrdersButton" };
            ordersButton.SetBinding(Button.CommandProperty, "GoToOrdersCommand");
            ordersButton.SetBinding(VisualElement.IsVisibleProperty, "IsRegisteredUser");
            registeredLayout.Children.Add(ordersButton);

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        supportButton,
                        numberLabel,
                        createdAtLabel,
                        itemsTotalLayout,
                        totalLayout,
                        cashbackLabel,
                        registeredLayout
                    }
                }
            };
        }
    }
}
