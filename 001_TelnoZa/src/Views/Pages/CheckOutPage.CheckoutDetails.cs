/*
 * Builds the checkout details section of the checkout page in code as one vertical stack of
 * controls. Each control is bound to a property path on whatever binding context the stack
 * inherits, and command and flag names are taken from CheckOutPageViewModel. Entries and the
 * editor push user input back through two-way bindings, labels show cashback, promo, payment and
 * total values, and buttons run view model commands. The method keeps no state: each call returns
 * a new, independent set of controls and attaches the cashback event handlers to that call's
 * entry.
 */
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using TelnoZa.ViewModels;
using TelnoZa.Localization;

namespace TelnoZa.Views.Pages
{
    public partial class CheckOutPage : ContentPage
    {
        private View CreateCheckoutDetails()
        {
            // The numeric keyboard only shapes the on-screen keyboard; the text still reaches the
            // bound property as a string through the two-way binding.
            var cashbackEntry = new Entry { Keyboard = Keyboard.Numeric, StyleId = "CashbackEntry" };
            cashbackEntry.SetBinding(Entry.TextProperty, "Checkout.Cashback.Used", BindingMode.TwoWay);
            cashbackEntry.SizeChanged += CashbackEntry_SizeChanged;
            cashbackEntry.TextChanged += CashbackEntry_TextChanged;
            cashbackEntry.Unfocused += CashbackEntry_Unfocused;

            // Reads the same path the cashback entry writes, so it shows the value typed there
            // once the bound object reports the change.
            var cashbackUsedLabel = new Label();
            cashbackUsedLabel.SetBinding(Label.TextProperty, "Checkout.Cashback.Used");

            var cashbackLimitLabel = new Label();
            cashbackLimitLabel.SetBinding(Label.TextProperty, "Checkout.Cashback.Limit");

            var cashbackButton = new Button { StyleId = "CashbackButton" };
            // Paths written with nameof are checked against CheckOutPageViewModel at compile time,
            // while string paths such as the one below are not. A renamed property there fails
            // silently and leaves the control at its default value.
            cashbackButton.SetBinding(Button.CommandProperty, nameof(CheckOutPageViewModel.OnCashbackValueSelectedCommand));
            cashbackButton.SetBinding(VisualElement.IsEnabledProperty, "Checkout.Cashback.IsValid");

            var promoEntry = new Entry { Placeholder = LocalizationResource.CheckOut_PromoCode };
            promoEntry.SetBinding(Entry.TextProperty, nameof(CheckOutPageViewModel.PromoCode), BindingMode.TwoWay);

            var appliedPromoLabel = new Label();
            appliedPromoLabel.SetBinding(Label.TextProperty, "AppliedPromo.PromoCode");

            var applyPromoButton = new Button { Text = LocalizationResource.CheckOut_Apply };
            applyPromoButton.SetBinding(Button.CommandProperty, nameof(CheckOutPageViewModel.ApplyPromoCommand));

            var paymentNameLabel = new Label();
            paymentNameLabel.SetBinding(Label.TextProperty, "SelectedPaymentMethod.Name");

            var paymentNameAdditionLabel = new Label();
            paymentNameAdditionLabel.SetBinding(Label.TextProperty, "SelectedPaymentMethod.NameAddition");

            var selectedPaymentLayout = new StackLayout
            {
                Children = { paymentNameLabel, paymentNameAdditionLabel }
            };
            // This layout and the prompt below bind to the same flag, one of them through
            // InvertedBoolConverter, so exactly one is visible. True shows the payment name and
            // its addition, and false shows the choose-payment prompt.
            selectedPaymentLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(CheckOutPageViewModel.IsSelectedPaymentMethod));

            var noPaymentLabel = new Label { Text = LocalizationResource.CheckOut_ChoosePaymentMethod };
            noPaymentLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(CheckOutPageViewModel.IsSelectedPaymentMethod), converter: new InvertedBoolConverter());

            var commentEditor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges, Placeholder = LocalizationResource.CheckOut_Comment };
            commentEditor.SetBinding(Editor.TextProperty, nameof(CheckOutPageViewModel.Comment), BindingMode.TwoWay);
            // IsFocused is read-only on the view, so OneWayToSource only reports the editor's
            // focus to IsCommentFocus. The view model cannot move focus through this binding.
            commentEditor.SetBinding(VisualElement.IsFocusedProperty, nameof(CheckOutPageViewModel.IsCommentFocus), BindingMode.OneWayToSource);

            var promoDiscountLabel = new Label();
            promoDiscountLabel.SetBinding(Label.TextProperty, "Checkout.PromoDiscountCheckoutLabel");

            var totalLabel = new Label { FontAttributes = FontAttributes.Bold };
            totalLabel.SetBinding(Label.TextProperty, "Checkout.TotalLabel");

            var freeSumLabel = new Label();
            freeSumLabel.SetBinding(Label.TextProperty, "Checkout.ShippingMethod.FreeSum");
            // The free-sum label and the shipping cost label share this visibility flag, so they
            // always appear and disappear together.
            freeSumLabel.SetBinding(VisualElement.IsVisibleProperty, "Checkout.ShippingMethod.ShowFreeSumInfo");

            var shippingCostLabel = new Label();
            // Unlike the free-sum text, this text comes from a property on the view model itself
            // rather than from the nested shipping method.
            shippingCostLabel.SetBinding(Label.TextProperty, nameof(CheckOutPageViewModel.ShippingCostLabel));
            shippingCostLabel.SetBinding(VisualElement.IsVisibleProperty, "Checkout.ShippingMethod.ShowFreeSumInfo");

            var confirmButton = new Button();
            confirmButton.SetBinding(Button.TextProperty, nameof(CheckOutPageViewModel.ConfirmButtonLabel));
            confirmButton.SetBinding(Button.CommandProperty, nameof(CheckOutPageViewModel.ConfirmCommand));

            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(CheckOutPageViewModel.IsBusy));
            // IsBusy drives both the animation and the visibility, so the indicator takes no space
            // while the page is idle.
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(CheckOutPageViewModel.IsBusy));

            // Children render top to bottom in this order, so reordering the list moves controls
            // on screen.
            return new StackLayout
            {
                Children =
                {
                    cashbackEntry,
                    cashbackUsedLabel,
                    cashbackLimitLabel,
                    cashbackButton,
                    promoEntry,
                    appliedPromoLabel,
                    applyPromoButton,
                    selectedPaymentLayout,
                    noPaymentLabel,
                    commentEditor,
                    promoDiscountLabel,
                    totalLabel,
                    freeSumLabel,
                    shippingCostLabel,
                    confirmButton,
                    busyIndicator
                }
            };
        }
    }
}
