/*
 * Code-behind for a checkout page that handles entry focus, tap-to-focus rows and a cashback entry
 * paired with a slider. While typing, cashback text is held to the slider's range and cut to two
 * decimals. On losing focus, the parsed amount goes to the view model's cashback command.
 */
using System;
using System.Collections.Generic;
using TelnoZa.Extentions;
using TelnoZa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckOutPage : ContentPage
	{
		public CheckOutPage()
		{
			InitializeComponent();
		}

		private void Entry_FocusChanged(object sender, FocusEventArgs e)
		{
			if (!(sender is Controls.CustomEntry entry))
				return;

			// Toggling on every focus event relies on focus and unfocus alternating.
			entry.IsFocus = !entry.IsFocus;
		}

		private void CashbackEntry_SizeChanged(object sender, EventArgs e)
		{
			if (!(sender is Entry entry))
				return;

			// Unsubscribing sizes the entry once, from the page width: a 600-wide page gives
			// min(100, 200) = 100.
			entry.SizeChanged -= CashbackEntry_SizeChanged;
			entry.WidthRequest = Math.Min(100, Width / 3);
		}
		private void CashbackEntry_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!(sender is Entry entry))
				return;

			// An empty field is allowed, so the user can clear it.
			if (StringExtensions.IsNullOrWhiteSpace(e.NewTextValue))
				return;

			if (!double.TryParse(e.NewTextValue, out double value))
			{
				entry.Text = e.OldTextValue;
				return;
			}

			// Clamping is skipped unless the range is valid; with a maximum of 50, typing 70
			// becomes "50".
			if (cashbackSlider.Minimum < cashbackSlider.Maximum)
			{
				if (value > cashbackSlider.Maximum)
				{
					entry.Text = string.Format("{0}", cashbackSlider.Maximum);
				}
				else if(value < cashbackSlider.Minimum)
				{
					entry.Text = string.Format("{0}", cashbackSlider.Minimum);
				}
			}

			var parts = e.NewTextValue.Split(new[] { '.', ',' });
			if(parts.Length > 1)
			{
				if (parts[1].Length > 2)
				{
					// The separator sits right after the first part, so "12,345" becomes "12,34".
					var separator = e.NewTextValue[parts[0].Length];
					entry.Text = $"{parts[0]}{separator}{parts[1].Remove(2)}";
				}
			}

		}

		private void CashbackEntry_Unfocused(object sender, FocusEventArgs e)
		{
			if (!(e.VisualElement is Entry entry))
				return;

			if (!decimal.TryParse(entry.Text, out decimal result))
				return;

			if (!(BindingContext is CheckOutPageViewModel viewModel))
				return;

			// Nothing is sent if the text does not parse or there is no matching view model.
			viewModel.OnCashbackValueSelectedCommand?.Execute(result);
		}

		private void StreetGrid_Tapped(object sender, EventArgs e)
		{
			StreetEntry.Focus();
		}

		private void HouseGrid_Tapped(object sender, EventArgs e)
		{
			HouseEntry.Focus();
		}

		private void ApartmentGrid_Tapped(object sender, EventArgs e)
		{
			ApartmentEntry.Focus();
		}
	}
}
