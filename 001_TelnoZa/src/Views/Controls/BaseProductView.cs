/*
 * Base stack layout for product cells. It exposes bindable wishlist, recommendation and tap
 * commands, and it supplies handlers that derived views can wire to image-load errors and to a
 * sizes label. The first positive height it is given is published as an app-wide resource. Both
 * handlers read the current Product from the binding context and do nothing when it is absent.
 */
using System;
using System.Windows.Input;
using FFImageLoading.Forms;
using static FFImageLoading.Forms.CachedImageEvents;
using TelnoZa.CoreResources;
using TelnoZa.Localization;
using TelnoZa.Models;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class BaseProductView : StackLayout
    {
        public static readonly BindableProperty WishlistCommandProperty = BindableProperty.Create("WishlistCommand",
            typeof(ICommand), typeof(BaseProductView));
        public ICommand WishlistCommand
        {
            get => (ICommand)GetValue(WishlistCommandProperty);
            set => SetValue(WishlistCommandProperty, value);
        }

        /// <summary>
        /// Set once from its source (OneTime mode) and false unless assigned.
        /// </summary>
        public static readonly BindableProperty IsRecommendationProperty =
            BindableProperty.Create("IsRecommendation", typeof(bool), typeof(BaseProductView), false, BindingMode.OneTime);
        public bool IsRecommendation
        {
            get => (bool)GetValue(IsRecommendationProperty);
            set => SetValue(IsRecommendationProperty, value);
        }

        public static readonly BindableProperty CommandProperty = 
            BindableProperty.Create("Command", typeof(ICommand), typeof(BaseProductView));
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
                        
            // Only the first positive height that any instance receives is stored; later resizes
            // leave the resource as it is, and the key check stops Add from running on an existing
            // key.
            if (height > 0 && !App.CurrentApp.Resources.ContainsKey("ThingViewHeight"))
            {
                App.CurrentApp.Resources.Add("ThingViewHeight", height);
            }
        }

        protected void CachedImage_Error(object sender, ErrorEventArgs e)
        {
            if (!(BindingContext is Product product))
            {
                return;
            }
            
            // Logs the product id, name and main picture source with the exception, so a failed
            // image can be traced to its product.
            App.CurrentApp?.LogService?.Debug(this, $"ID: {product.Id}; Name: {product.Name}; URL: {product.MainPic?.ImageSource}", e.Exception);
        }

        protected void SizesLabelBindingContextChanged(object sender, EventArgs e)
        {
            if (!(sender is Label label))
            {
                return;
            }
            if (!(label.BindingContext is Product product))
            {
                return;
            }

            // Available products show their size list in gray; unavailable ones show the localized
            // sold-out text in red.
            label.TextColor = product.Available ? Color.Gray : Color.Red;
            label.Text = product.Available ? product.AvailableSizesString : LocalizationResource.ThingDetail_SoldOut;
        }
    }
}
