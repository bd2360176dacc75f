using TelnoZa.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using TelnoZa.Models;
using TelnoZa.Views.Controls;

namespace TelnoZa.Views.Pages
{
    public partial class CheckOutPage : ContentPage
    {
        private View CreateCheckOutForm()
        {
            var backButton = new Button();
            backButton.SetBinding(Button.CommandProperty, "BackCommand");

            var firstNameEntry = CreateUserEntry("User.FirstName", "IsFirstNameFocus");
            var lastNameEntry = CreateUserEntry("User.LastName", "IsLastNameFocus");
            var phoneNumberEntry = CreateUserEntry("User.PhoneNumber", "IsPhoneNumberFocus");

            var shippingMethodsLayout = new StackLayout();
            shippingMethodsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ShippingMethods");
            BindableLayout.SetItemTemplate(shippingMethodsLayout, CreateShippingMethodTemplate());

            var postalSection = new StackLayout
            {
                Children =
                {
                    CreateSelectionRow("ChangeNPCityCommand", "City.Name"),
                    CreateSelectionRow("ChangeNPWarehouseCommand", "Warehouse.Name")
                }
            };
            postalSection.SetBinding(IsVisibleProperty, "IsShipNP");

            var shopSection = new StackLayout
            {
                Children =
                {
                    CreateSelectionRow("ChangeShopCityCommand", "City.Name"),
                    CreateSelectionRow("ChangeShopWarehouseCommand", "Warehouse.Name")
                }
            };
            shopSection.SetBinding(IsVisibleProperty, "IsShipShop");

            StreetEntry = new CustomEntry();
            StreetEntry.SetBinding(Entry.TextProperty, "Street");
            HouseEntry = new CustomEntry();
            HouseEntry.SetBinding(Entry.TextProperty, "House");
            ApartmentEntry = new CustomEntry();
            ApartmentEntry.SetBinding(Entry.TextProperty, "Apartment");

            StreetGrid = new Grid();
            StreetGrid.Children.Add(StreetEntry, 0, 2, 0, 1);
            StreetGrid.Children.Add(HouseEntry, 0, 1);
            StreetGrid.Children.Add(ApartmentEntry, 1, 1);

            var courierSection = new StackLayout
            {
                Children =
                {
                    CreateSelectionRow("ChangeCourierCityCommand", "City.Name"),
                    StreetGrid
                }
            };
            courierSection.SetBinding(IsVisibleProperty, "IsShipCourier");

            var registerCheckBox = new CheckBox();
            registerCheckBox.SetBinding(CheckBox.IsCheckedProperty, "IsNewUser");
            var registerTap = new TapGestureRecognizer();
            registerTap.SetBinding(TapGestureRecognizer.CommandProperty, "RegisterMeCommand");
            var registerRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { registerCheckBox }
            };
            registerRow.GestureRecognizers.Add(registerTap);
            var registerHint = new Label();
            registerHint.SetBinding(IsVisibleProperty, "IsNewUser");

            var cashbackTap = new TapGestureRecognizer();
            cashbackTap.SetBinding(TapGestureRecognizer.CommandProperty, "UseCashbackCommand");
            var cashbackCheckBox = new CheckBox();
            cashbackCheckBox.SetBinding(CheckBox.IsCheckedProperty, "UseCashback");
            var cashbackRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { cashbackCheckBox }
            };
            cashbackRow.GestureRecognizers.Add(cashbackTap);
            cashbackRow.SetBinding(IsEnabledProperty, "UseCashbackEnabled");

            cashbackSlider = new SkiaSlider();
            cashbackSlider.SetBinding(IsVisibleProperty, "UseCashback");
            cashbackSlider.SetBinding(IsEnabledProperty, "UseCashbackEnabled");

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

        private CustomEntry CreateUserEntry(string textPath, string focusPath)
        {
            var entry = new CustomEntry();
            entry.Focused += Entry_Focused;
            entry.Unfocused += Entry_Focused;
            entry.SetBinding(Entry.TextProperty, textPath);
            entry.SetBinding(CustomEntry.IsFocusProperty, focusPath);
            return entry;
        }

        private static View CreateSelectionRow(string commandPath, string textPath)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, textPath);
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            label.GestureRecognizers.Add(tap);
            return label;
        }
    }
}
