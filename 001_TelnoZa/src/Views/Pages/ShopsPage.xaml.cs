/*
 * Runs a store map page. A map built in code binds its pins to "Stores" and its centre to
 * "UserLocation". Selecting a pin binds a details frame to it, slides the frame into view and
 * recentres the map, and closing slides the frame back out before unbinding it. Focusing the
 * search bar grows a result list of up to four rows, with a tappable overlay that collapses it,
 * and the search area shifts upward by the keyboard height.
 */
using System;
using System.Linq;
using TelnoZa.Models;
using TelnoZa.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShopsPage : KeyboardAwarePage
    {
        ExtendedMap map { get; set; }

        double storeY = 0;

        public ShopsPage()
		{
			InitializeComponent();
            map = new ExtendedMap()
            {
                IsShowingUser = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            map.SetBinding(ExtendedMap.PinSourceProperty, "Stores");
            map.SetBinding(ExtendedMap.MoveToPositionProperty, "UserLocation");
            Map_Container.Children.Add(map);

            map.PinSelected += PinSelected;
            map.PinDeselected += PinDeselected;
        }

        public override void OnKeyboardHeightChanged(double keyboardHeight, uint length)
        {
            base.OnKeyboardHeightChanged(keyboardHeight, length);

            // Aborting first lets a new keyboard change restart from the grid's current offset, so
            // two animations never compete for TranslationY.
            searchGrid.AbortAnimation("KeyboardShiftAnimation");

            // The target of minus the keyboard height lifts the grid above the keyboard, and a
            // height of 0 returns it to rest.
            Animation animation = new Animation(v => searchGrid.TranslationY = v, searchGrid.TranslationY, -keyboardHeight);
            animation.Commit(searchGrid, "KeyboardShiftAnimation", 16, length, Easing.CubicInOut);
        }

        void StoreFrame_SizeChanged(object sender, EventArgs e)
        {
            // Height is only known after layout. At the first positive size, while the frame still
            // inherits the page view model, it is pushed down by its height plus 10 (for example
            // 200 gives 210), and the handler is removed so this runs once.
            if (StoreFrame.Height > 0)
            {
                if (StoreFrame.BindingContext?.GetType() == typeof(ViewModels.ShopsPageViewModel) && Content is Grid)
                {
                    StoreFrame.TranslationY = StoreFrame.Height + 10;

                    StoreFrame.SizeChanged -= StoreFrame_SizeChanged;
                }
                else if (StoreFrame.BindingContext != null)
                    ShowStoreFrame();
            }
        }

        void PinDeselected(object sender, EventArgs e)
        {
            CloseStoreFrame(null);
        }

        void ClosePanel_Clicked(object sender, EventArgs e)
        {
            CloseStoreFrame(StoreFrame.BindingContext as MapModel);
        }

        void PinSelected(object sender, PinSelectedEventArgs e)
        {
            // The pin is bound before the slide so the frame shows its content as it appears.
            StoreFrame.BindingContext = e.Pin;

            ShowStoreFrame();
            MoveToRegion(e.Pin);
        }

        void OnSearchFocused(object sender, EventArgs e)
        {
            if (BindingContext is ViewModels.ShopsPageViewModel)
            {
                if (sender is View bindable)
                {
                    // The list height is the result count, capped at four, times the focused
                    // view's height. For example, 7 results at 44 units each give 176, and a null
                    // ItemsSource gives 0.
                    var height = Math.Min(SearchList.ItemsSource?.Cast<Pin>().Count() ?? 0, 4) * bindable.Height;

                    Animation animation = new Animation {
                        { 0, 1, new Animation(v => SearchList.HeightRequest = v, 0, height) }
                    };

                    // The dismiss overlay only appears once the list has finished growing.
                    animation.Commit(this, "anim", length: 400, finished: (v, c) => { busyContainer.IsVisible = true; });
                }
            }
        }

        void OnBusyContainerTapped(object sender, EventArgs e)
        {
            // The list collapses instantly, without animating.
            busyContainer.IsVisible = false;
            SearchList.HeightRequest = 0;
        }

        void OnPinClicked(object sender, EventArgs e)
        {
            if (sender is View bindable)
            {
                if (bindable.BindingContext is MapModel model)
                {
                    MoveToRegion(model);
                    map.SelectPin(model);                    

                    busyContainer.IsVisible = false;
                    SearchList.HeightRequest = 0;
                    // Clearing and unfocusing the search bar ends the search once a result is
                    // picked.
                    SearchBar.Text = "";
                    SearchBar.Unfocus();
                }
            }
        }

        void OnSearchBarTapped(object sender, EventArgs e)
        {
            SearchBar.Focus();
        }

        private void CloseStoreFrame(MapModel pin)
        {
            // Aborting both animations lets a close interrupt a show from the frame's current
            // position.
            AbortAnimations();

            Animation animation = new Animation(a => StoreFrame.TranslationY = a, StoreFrame.TranslationY, StoreFrame.Height + 10);
            animation.Commit(StoreFrame, "PinClose", 16, 200, finished: (v, c) =>
            {
                // A deselection raised by the map passes null, while the close button passes the
                // bound pin so the map closes it too. The context is only cleared after the slide
                // ends, so the frame keeps its content while it moves out.
                if (pin != null)
                    map.ClosePin(pin);

                StoreFrame.BindingContext = null;
            });
        }

        private void ShowStoreFrame()
        {
            AbortAnimations();

            Animation animation = new Animation(a => StoreFrame.TranslationY = a, StoreFrame.TranslationY, 0);
            animation.Commit(StoreFrame, "PinSelect", 16, 200);
        }
        
        private void AbortAnimations()
        {
            StoreFrame.AbortAnimation("PinClose");
            StoreFrame.AbortAnimation("PinSelect");
        }

        private void MoveToRegion(MapModel pin)
        {
            // Centres the map on the pin with a 10 km radius.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(pin.Position, Distance.FromKilometers(10)));
        }
    }
}
