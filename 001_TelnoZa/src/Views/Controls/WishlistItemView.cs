/*
 * Grid for one wishlist entry that turns click events into bindable commands. Each handler reads
 * the BindingContext as a WishlistItem and does nothing when it is not one or when the command is
 * unset. Otherwise it passes the command an argument chosen per action.
 */
using System;
using System.Windows.Input;
using TelnoZa.Models;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class WishlistItemView : Grid
    {

        public static readonly BindableProperty BuyCommandProperty =
            BindableProperty.Create(nameof(BuyCommand), typeof(ICommand), typeof(WishlistItemView));
        public ICommand BuyCommand
        {
            get => (ICommand)GetValue(BuyCommandProperty);
            set => SetValue(BuyCommandProperty, value);
        }

        public static readonly BindableProperty DeleteCommandProperty =
            BindableProperty.Create(nameof(DeleteCommand), typeof(ICommand), typeof(WishlistItemView));
        public ICommand DeleteCommand
        {
            get => (ICommand)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }
        public static readonly BindableProperty ProductCommandProperty =
            BindableProperty.Create(nameof(ProductCommand), typeof(ICommand), typeof(WishlistItemView));
        public ICommand ProductCommand
        {
            get => (ICommand)GetValue(ProductCommandProperty);
            set => SetValue(ProductCommandProperty, value);
        }
        public static readonly BindableProperty ColorCommandProperty =
            BindableProperty.Create(nameof(ColorCommand), typeof(ICommand), typeof(WishlistItemView));
        public ICommand ColorCommand
        {
            get => (ICommand)GetValue(ColorCommandProperty);
            set => SetValue(ColorCommandProperty, value);
        }

        /// <summary>
        /// Passes the whole WishlistItem rather than its product.
        /// </summary>
        public virtual void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            if (!(BindingContext is WishlistItem wishlistItem)) return;

            DeleteCommand?.Execute(wishlistItem);
        }

        /// <summary>
        /// Unlike the other handlers, passes only the item's Product, so BuyCommand receives a
        /// product rather than a wishlist entry.
        /// </summary>
        public virtual void OnBuyButtonClicked(object sender, EventArgs e)
        {
            if (!(BindingContext is WishlistItem wishlistItem)) return;

            BuyCommand?.Execute(wishlistItem.Product);
        }
        /// <summary>
        /// Also needs the sender to be a View; the parameter bundles that tapped view, the item and
        /// this control, so the command receives where the click came from as well as what was
        /// clicked.
        /// </summary>
        public virtual void OnColorButtonClicked(object sender, EventArgs e)
        {
            if (!(BindingContext is WishlistItem wishlistItem)) return;
            if (!(sender is View button)) return;

            ColorCommand?.Execute(new CollectionItemClickedParameter<WishlistItem>(button, wishlistItem, this));
        }
        /// <summary>
        /// Hands ProductCommand the whole WishlistItem, like the delete handler.
        /// </summary>
        public virtual void OnProductClicked(object sender, EventArgs e)
        {
            if (!(BindingContext is WishlistItem wishlistItem)) return;

            ProductCommand?.Execute(wishlistItem);
        }
    }
}
