/*
 * Builds, in code, the views that item templates produce. A cart item view gets its colour, size,
 * quantity and delete commands bound to the nearest enclosing CartPage. A cashback label and an
 * SVG image are bound to properties of the item they display. Each LoadDataTemplate call returns a
 * new view with its own name scope.
 */
using DryIoc;
using MvvmHelpers;
using Prism.DryIoc;
using TelnoZa.Models;
using TelnoZa.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml.Diagnostics;
using Prism;
using TelnoZa.Views.Pages;
using TelnoZa.Views.Controls;
using Prism.Ioc;

namespace TelnoZa
{
    public partial class App
    {
        private sealed partial class SaleCartItemTemplate
        {
            internal App root;
            internal object[] parentValues;

            /// <summary>
            /// Wraps a new SaleCartItemView with the shared command bindings, so each list row gets
            /// its own view instance.
            /// </summary>
            internal object LoadDataTemplate() => BindCartItemCommands(new SaleCartItemView());

            /// <summary>
            /// Accepts any CartItemView, binds its four command properties and returns the same
            /// instance it was given.
            /// </summary>
            internal static object BindCartItemCommands(Views.Controls.CartItemView view)
            {
                NameScope.SetNameScope(view, new NameScope());

                // Colour, size and quantity commands are read from the CartPage itself. The delete
                // command goes through BindingContext, so it comes from the page's binding
                // context. Until the view sits inside a CartPage, the ancestor lookup finds
                // nothing and these commands stay unset.
                view.SetBinding(Views.Controls.CartItemView.ColorCommandProperty,
                    new Binding("ColorCommand", source: CartPageSource()));
                view.SetBinding(Views.Controls.CartItemView.SizeCommandProperty,
                    new Binding("SizeCommand", source: CartPageSource()));
                view.SetBinding(Views.Controls.CartItemView.QuantityCommandProperty,
                    new Binding("QuantityCommand", source: CartPageSource()));
                view.SetBinding(Views.Controls.CartItemView.DeleteCommandProperty,
                    new Binding("BindingContext.RemoveItemCommand", source: CartPageSource()));

                return view;
            }

            private static RelativeBindingSource CartPageSource()
            {
                // Returns a new source for each binding, so no RelativeBindingSource object is
                // shared between bindings.
                return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CartPage));
            }
        }

        private sealed class CashbackLabelTemplate
        {
            internal App root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var label = new Label();
                NameScope.SetNameScope(label, new NameScope());

                // With no source given, these paths resolve against the row's binding context. The
                // names come from nameof on CashbackPageItemLabel.
                label.SetBinding(Label.TextProperty, new Binding(nameof(CashbackPageItemLabel.Text)));
                label.SetBinding(Label.TextColorProperty, new Binding(nameof(CashbackPageItemLabel.TextColor)));
                label.SetBinding(Label.FontSizeProperty, new Binding(nameof(CashbackPageItemLabel.FontSize)));
                // Alignment is fixed for every item rather than bound.
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.SetBinding(View.MarginProperty, new Binding(nameof(CashbackPageItemLabel.Margin)));

                return label;
            }
        }

        private sealed class CashbackImageTemplate
        {
            internal App root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var image = new SkiaSvgImage();
                NameScope.SetNameScope(image, new NameScope());

                image.SetBinding(SkiaSvgImage.SourceProperty, new Binding(nameof(CashbackPageItemImage.ImageSource)));
                image.SetBinding(View.MarginProperty, new Binding(nameof(CashbackPageItemImage.Margin)));
                // Position and the 100 by 100 size are fixed. Only the image source and margin
                // vary per item.
                image.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                image.SetValue(View.HorizontalOptionsProperty, LayoutOptions.CenterAndExpand);
                image.SetValue(VisualElement.WidthRequestProperty, 100d);
                image.SetValue(VisualElement.HeightRequestProperty, 100d);

                return image;
            }
        }
    }
}
