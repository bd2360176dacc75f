/*
 * Ties the product page's image carousel, scroll view and nav bar together: changing the carousel
 * item moves the page indicator, scrolling can shift the indicator and sets the nav bar title to
 * the product name or blank, and tapping the nav bar icon returns to the top.
 */
using System;
using System.Linq;
using TelnoZa.Views.Controls;
using TelnoZa.Models;
using TelnoZa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static TelnoZa.Services.GlobalSettings;

namespace TelnoZa.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProductPage : ContentPage
	{
		public ProductPage()
		{
			InitializeComponent();

			images.CurrentItemChanged += (s, e) =>
			{
				if (e.CurrentItem == null || images.ItemsSource == null)
					return;

				// The indicator position is the current item's index in the carousel's items, so
				// the third image gives position 2.
				imagesIndicator.Position = images.ItemsSource.Cast<object>().ToList().IndexOf(e.CurrentItem);
			};

			scroll.Scrolled += (s, e) =>
			{
				var pos = Point.Zero;
				if (imagesIndicator.Parent is Grid)
				{
					var offset = -e.ScrollY < -100 ? -e.ScrollY - 100 : 0;
					imagesIndicator.TranslateTo(0, offset, 50, Easing.SinOut);
					pos = new Point(0, offset);
				}

				NavBar.Title = -e.ScrollY > ThingName.Y + ImageHeight - pos.Y - 50 ? (ThingName.Text ?? "") : "";
			};
			NavBar.IconClicked += (s, e) => scroll.ScrollToAsync(0, 0, false);
		}
	}
}
