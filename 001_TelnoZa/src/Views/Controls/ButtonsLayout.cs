/*
 * Lays out a row of equal-width icon buttons and rebuilds it from the Buttons list each time that
 * property is set. The constructor fixes two rows: a 1-unit top row and an auto-height row that
 * holds the buttons. OnButtonsChanged clears the old children and columns, adds one star column
 * per ButtonModel, and places a tappable icon container in each column of the second row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using TelnoZa.CoreResources;
using TelnoZa.Models;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class ButtonsLayout : Grid
    {
        #region Properties
        public static readonly BindableProperty ButtonsProperty = BindableProperty.Create(nameof(Buttons),
            typeof(IList<ButtonModel>), typeof(ButtonsLayout),
            new List<ButtonModel>(), BindingMode.OneWay, propertyChanged: OnButtonsChanged);

        public IList<ButtonModel> Buttons
        {
            get => (IList<ButtonModel>)GetValue(ButtonsProperty);
            set => SetValue(ButtonsProperty, value);
        }
        #endregion
        public ButtonsLayout()
        {
            RowDefinitions = new RowDefinitionCollection
                             {
                                 new RowDefinition {Height = 1},
                                 new RowDefinition {Height = GridLength.Auto}
                             };
            ColumnSpacing = 1;
            RowSpacing = 0;
            BackgroundColor = Res.PrimaryColor;
        }

        /// <summary>
        /// Runs on every assignment of Buttons; a null or empty list leaves the grid with its two
        /// rows but no columns or children.
        /// </summary>
        private static void OnButtonsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is ButtonsLayout layout))
            {
                return;
            }

            layout.Children.Clear();
            layout.ColumnDefinitions.Clear();
            
            if (!(newValue is IList<ButtonModel> buttons) || !buttons.Any())
            {
                return;
            }

            // One star column per button shares the width equally: three buttons give columns of
            // one third each, with the containers at columns 0, 1 and 2 of row 1.
            ColumnDefinitionCollection columnDefinitions = new ColumnDefinitionCollection();
            for (int i = 0; i < buttons.Count; i++)
            {
                columnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});
            }
            layout.ColumnDefinitions = columnDefinitions;

            
            for (int i = 0; i < buttons.Count; i++)
            {
                // A null ButtonModel still gets a cell, with no icon source and no tap command.
                Image image = new Image
                              {
                                  Source = buttons[i]?.IconName,
                                  HorizontalOptions = LayoutOptions.Fill,
                                  HeightRequest = 35,
                                  Aspect = Aspect.AspectFit
                              };

                StackLayout container = new StackLayout
                                        {
                                            Orientation = StackOrientation.Vertical,
                                            Children = {image},
                                            BackgroundColor = Res.PrimaryColor,
                                            Spacing = 3,
                                            Padding = 5
                                        };
                container.GestureRecognizers.Add(
                    new TapGestureRecognizer {Command = buttons[i]?.Command});

                layout.Children.Add(container, i, 1);

                // The transparent BoxView sits in the 1-unit top row and is stretched across all
                // button columns.
                BoxView boxView = new BoxView
                                  {
                                      Color = Color.Transparent
                                  };
                layout.Children.Add(boxView, 0, 0);
                Grid.SetColumnSpan(boxView, buttons.Count);
            }
        }
    }
}
