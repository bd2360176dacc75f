/*
 * Builds a one-row tab strip from the Tabs sequence, giving each ButtonTabItem an equal-width
 * column with an icon, a title and a tap command. Setting Tabs calls OnTabsPropertyChanged, which
 * runs Refresh to discard the previous cells and rebuild them. Each container's binding context is
 * its tab, so the icon source and title follow that item. Layout depends on the device idiom:
 * phones stack the icon over the title, and other devices place them side by side with wider
 * spacing and a larger font.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class ButtonsTabControl : Grid
    {
        #region Properties

        public static readonly BindableProperty TabsProperty = BindableProperty.Create(nameof(Tabs),
            typeof(IEnumerable<Models.Controls.ButtonTabItem>),
            typeof(ButtonsTabControl), propertyChanged: OnTabsPropertyChanged);
        public IEnumerable<Models.Controls.ButtonTabItem> Tabs
        {
            get => (IEnumerable<Models.Controls.ButtonTabItem>) GetValue(TabsProperty);
            set => SetValue(TabsProperty, value);
        }

        #endregion

        private void Refresh()
        {
            Children.Clear();
            ColumnDefinitions.Clear();
            
            // A null or empty sequence leaves the grid cleared, with no columns.
            if (Tabs == null || !Tabs.Any())
            {
                return;
            }
            
            foreach (Models.Controls.ButtonTabItem tab in Tabs)
            {
                ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});

                StackLayout container = new StackLayout() {BindingContext = tab};
                container.Orientation = DeviceInfo.Idiom == DeviceIdiom.Phone ? StackOrientation.Vertical : StackOrientation.Horizontal;
                container.Spacing = DeviceInfo.Idiom == DeviceIdiom.Phone ? 1 : 4;
                container.HorizontalOptions = LayoutOptions.Center;
                container.VerticalOptions = LayoutOptions.CenterAndExpand;

                // The icon and the title are added only when the tab has a non-blank Image;
                // otherwise the cell holds an empty container that still responds to taps.
                if (!string.IsNullOrWhiteSpace(tab.Image))
                {
                    // While the tab's IsSelected is true, the trigger replaces the bound Image
                    // with SelectedImage. The setter holds the SelectedImage value read at Refresh
                    // time, and the bound Image returns when IsSelected turns false.
                    DataTrigger imageChangeTrigger = new DataTrigger(typeof(Image))
                                                     {
                                                         Binding = new Binding("IsSelected"),
                                                         Value = true
                                                     };
                    imageChangeTrigger.Setters.Add(new Setter
                                                   {
                                                       Property = Image.SourceProperty,
                                                       Value = tab.SelectedImage
                                                   });

                    Image image = new Image
                                  {
                                      HeightRequest = 18,
                                      Aspect = Aspect.AspectFit,
                                      VerticalOptions = LayoutOptions.CenterAndExpand
                                  };
                    image.SetBinding(Image.SourceProperty, "Image");
                    image.Triggers.Add(imageChangeTrigger);

                    container.Children.Add(image);
                    
                    Label label = new Label();
                    label.SetBinding(Label.TextProperty, "Title");
                    label.SetDynamicResource(Label.TextColorProperty, "TextGrayColor");
                    label.FontSize = DeviceInfo.Idiom != DeviceIdiom.Phone ? 14 : 12;

                    container.Children.Add(label);
                }

                TapGestureRecognizer recognizer = new TapGestureRecognizer();
                // Bound with the tab as its explicit source, so the recognizer runs that tab's
                // Command.
                recognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(tab.Command), source:tab));

                StackLayout tabCell = new StackLayout();
                tabCell.Children.Add(container);

                tabCell.SetDynamicResource(BackgroundColorProperty, "PrimaryColor");
                tabCell.GestureRecognizers.Add(recognizer);
                // The column just added is the last one, so Count - 1 equals the tab's index: the
                // third tab goes into column 2.
                Children.Add(tabCell, ColumnDefinitions.Count - 1, 0);

            }
        }

        private static void OnTabsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ButtonsTabControl control)
            {
                control.Refresh();
            }
        }
    }
}
