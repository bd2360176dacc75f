using System;
using Xamarin.Forms;
using TelnoZa.Views.Controls;

namespace TelnoZa.Views.Pages
{
    public partial class CheckOutPage : ContentPage
    {
        private CustomEntry StreetEntry;
        private CustomEntry HouseEntry;
        private CustomEntry ApartmentEntry;
        private Grid StreetGrid;
        private SkiaSlider cashbackSlider;

        private void InitializeComponent()
        {
            var form = CreateCheckOutForm();

            foreach (var entry in new[] { StreetEntry, HouseEntry, ApartmentEntry })
            {
                entry.Focused += Entry_FocusChanged;
                entry.Unfocused += Entry_FocusChanged;
            }

            AddTap(StreetGrid, StreetGrid_Tapped);
            AddTap(HouseEntry, HouseGrid_Tapped);
            AddTap(ApartmentEntry, ApartmentGrid_Tapped);

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        form,
                        CreateCheckoutDetails()
                    }
                }
            };
        }

        private static void AddTap(View view, EventHandler handler)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += handler;
            view.GestureRecognizers.Add(tap);
        }
    }
}
