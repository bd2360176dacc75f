/*
 * Declares a bindable on/off flag for the filters grid, kept in the Xamarin.Forms
 * bindable-property store rather than in a field.
 */
using System.Runtime.CompilerServices;
using TelnoZa.Models;
using TelnoZa.ViewModels;
using TelnoZa.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    public partial class FiltersPageContent : Grid
    {
        public bool IsCategorySelectionEnabled
        {
            get => (bool)GetValue(IsCategorySelectionEnabledProperty);
            set => SetValue(IsCategorySelectionEnabledProperty, value);
        }
        /// <summary>
        /// Defaults to false; a OneWay binding copies source changes in but never writes this value
        /// back to the source.
        /// </summary>
        public static readonly BindableProperty IsCategorySelectionEnabledProperty =
            BindableProperty.Create(nameof(IsCategorySelectionEnabled), typeof(bool),
                typeof(FiltersPageContent), false, BindingMode.OneWay);
    }
}
