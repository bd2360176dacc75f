/*
 * Builds the checkout form of CheckOutPage in code, with every control bound by property path to
 * the page's binding context. CreateCheckOutForm stacks the contact entries, a list of shipping
 * methods, three delivery sections, a register option and a cashback option, then wraps them in a
 * ScrollView. Only the delivery section whose flag (IsShipNP, IsShipShop or IsShipCourier) is true
 * is meant to show. CreateUserEntry and CreateSelectionRow build the repeated entry and
 * tappable-label pieces. The street, house and apartment entries, their grid and the cashback
 * slider are stored in page members rather than locals.
 */
using TelnoZa.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using TelnoZa.Models;
using TelnoZa.Views.Controls;
using TelnoZa.Localization;

namespace TelnoZa.Views.Pages
{
    public partial class CheckOutPage : ContentPage
    {
        /// <summary>
        /// Each call builds a new control tree and reassigns StreetEntry, HouseEntry,
        /// ApartmentEntry, StreetGrid and cashbackSlider, so those members refer only to the
        /// controls from the latest call.
        /// </summary>
        private View CreateCheckOutForm()
        {
            var backButton = new Button { StyleId = "BackButton" };
            backButton.SetBinding(Button.CommandProperty, "BackCommand");

            var firstNameEntry = CreateUserEntry("User.FirstName", "IsFirstNameFocus", LocalizationResource.CheckOut_FirstName);
            var lastNameEntry = CreateUserEntry("User.LastName", "IsLastNameFocus", LocalizationResource.SignUp_LastName);
            var phoneNumberEntry = CreateUserEntry("User.PhoneNumber", "IsPhoneNumberFocus", LocalizationResource.CheckOut_PhoneNumber);

            var shippingMethodsLayout = new StackLayout();
            shippingMethodsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ShippingMethods");
            // One item is created from the shipping method template for each element of the bound
            // ShippingMethods collection.
            BindableLayout.SetItemTemplate(shippingMethodsLayout, CreateShippingMethodTemplate());

            // The postal, shop and courier sections all read City.Name, and the first two also
            // read Warehouse.Name, but each runs its own change command, so the shown names come
            // from the same bound objects whichever section is visible.
            var postalSection = new StackLayout
            {
                Children =
                {
                    CreateSelectionRow("ChangeNPCityCommand", "City.Name", LocalizationResource.CheckOut_City),
                    CreateSelectionRow("ChangeNPWarehouseCommand", "Warehouse.Name", LocalizationResource.CheckOut_NPWarehouse)
                }
            };
            postalSection.SetBinding(IsVisibleProperty, "IsShipNP");

            var shopSection = new StackLayout
            {
                Children =
                {
                    CreateSelectionRow("ChangeShopCityCommand", "City.Name", LocalizationResource.CheckOut_City),
                    CreateSelectionRow("ChangeShopWarehouseCommand", "Warehouse.Name", LocalizationResource.CheckOut_ShopWarehouse)
                }
            };
            shopSection.SetBinding(IsVisibleProperty, "IsShipShop");

            StreetEntry = new CustomEntry { StyleId = nameof(StreetEntry), Placeholder = LocalizationResource.CheckOut_Street };
            StreetEntry.SetBinding(Entry.TextProperty, "Street");
            HouseEntry = new CustomEntry { StyleId = nameof(HouseEntry), Placeholder = LocalizationResource.CheckOut_House };
            HouseEntry.SetBinding(Entry.TextProperty, "House");
            ApartmentEntry = new CustomEntry { StyleId = nameof(ApartmentEntry), Placeholder = LocalizationResource.CheckOut_Apartment };
            ApartmentEntry.SetBinding(Entry.TextProperty, "Apartment");

            StreetGrid = new Grid();
            // The five-argument Add spans columns 0 up to 2 in row 0, so the street entry covers
            // both columns above house (column 0, row 1) and apartment (column 1, row 1).
            StreetGrid.Children.Add(StreetEntry, 0, 2, 0, 1);
            StreetGrid.Children.Add(HouseEntry, 0, 1);
            StreetGrid.Children.Add(ApartmentEntry, 1, 1);

            var courierSection = new StackLayout
            {
                Children =
                {
                    CreateSelectionRow("ChangeCourierCityCommand", "City.Name", LocalizationResource.CheckOut_City),
                    StreetGrid
                }
            };
            courierSection.SetBinding(IsVisibleProperty, "IsShipCourier");

            var registerCheckBox = new CheckBox();
            registerCheckBox.SetBinding(CheckBox.IsCheckedProperty, "IsRegisterMe");
            var registerTap = new TapGestureRecognizer();
            // A tap anywhere on the row runs RegisterMeCommand, while the checkbox is also bound
            // straight to IsRegisterMe.
            registerTap.SetBinding(TapGestureRecognizer.CommandProperty, "RegisterMeCommand");
            var registerRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { registerCheckBox, new Label { Text = LocalizationResource.CheckOut_RegisterMe } }
            };
            registerRow.GestureRecognizers.Add(registerTap);
            var registerHint = new Label();
            registerHint.SetBinding(IsVisibleProperty, "IsRegisterMe");

            var cashbackTap = new TapGestureRecognizer();
            cashbackTap.SetBinding(TapGestureRecognizer.CommandProperty, "UseCashbackCommand");
            var cashbackCheckBox = new CheckBox();
            cashbackCheckBox.SetBinding(CheckBox.IsCheckedProperty, "UseCashback");
            var cashbackRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { cashbackCheckBox, new Label { Text = LocalizationResource.CheckOut_UseCashback } }
            };
            cashbackRow.GestureRecognizers.Add(cashbackTap);
            // The row and the slider below share the UseCashbackEnabled flag, so both are enabled
            // or disabled together.
            cashbackRow.SetBinding(IsEnabledProperty, "UseCashbackEnabled");

            // Minimum is fixed at 0 and Maximum follows Checkout.Cashback.Limit, so with a limit
            // of 150 the bound Used value is meant to move between 0 and 150.
            cashbackSlider = new SkiaSlider { Minimum = 0 };
            cashbackSlider.SetBinding(SkiaSlider.MaximumProperty, "Checkout.Cashback.Limit");
            cashbackSlider.SetBinding(SkiaSlider.ValueProperty, "Checkout.Cashback.Used");
            cashbackSlider.SetBinding(SkiaSlider.ReleaseCommandProperty, "OnCashbackValueSelectedCommand");
            cashbackSlider.SetBinding(IsVisibleProperty, "UseCashback");
            cashbackSlider.SetBinding(IsEnabledProperty, "UseCashbackEnabled");

            // The order of children here is the top-to-bottom order on screen, and the ScrollView
            // lets the form grow taller than the screen.
            return new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        backButton,
                        firstNameEntry,
                        lastNameEntry,
                        phoneNumberEntry,
                        shippingMethodsLayout,
                        postalSection,
                        shopSection,
                        courierSection,
                        registerRow,
                        registerHint,
                        cashbackRow,
                        cashbackSlider
                    }
                }
            };
        }

        /// <summary>
        /// Focused and Unfocused both go to the single Entry_FocusChanged handler, and IsFocus is
        /// bound to a separate view-model flag for each field.
        /// </summary>
        private CustomEntry CreateUserEntry(string textPath, string focusPath, string placeholder)
        {
            var entry = new CustomEntry { Placeholder = placeholder };
            entry.Focused += Entry_FocusChanged;
            entry.Unfocused += Entry_FocusChanged;
            entry.SetBinding(Entry.TextProperty, textPath);
            entry.SetBinding(CustomEntry.IsFocusProperty, focusPath);
            return entry;
        }

        private static View CreateSelectionRow(string commandPath, string textPath, string caption)
        {
            var label = new Label();
            // TargetNullValue shows the caption when the name is null, and FallbackValue shows it
            // when the path cannot be resolved. For example, if City itself is null, City.Name
            // fails to resolve and the label shows the caption instead of blank text.
            label.SetBinding(Label.TextProperty, new Binding(textPath) { TargetNullValue = caption, FallbackValue = caption });
            var tap = new TapGestureRecognizer();
            // The command is attached to the label itself, so only the label's own area responds
            // to taps.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            label.GestureRecognizers.Add(tap);
            return label;
        }
    }
}
