/*
 * Declares the control's two bindable properties: a filter list bound two-way and a grid text size
 * that defaults to 12. When the filter list is replaced, the change callback moves the
 * collection-changed subscription from the old value to the new one, so only the current list
 * notifies the control.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

using TelnoZa.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    public partial class FiltersPageContent : Grid
    {
        #region -- Public properties --

        /// <summary>
        /// Two-way mode lets a list assigned from inside the control flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty FiltersSourceProperty = BindableProperty.Create(
            nameof(FiltersSource),
            typeof(List<BaseFilter>),
            typeof(FiltersPageContent),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                // Detaching first stops a replaced collection from calling back into this control;
                // null or non-notifying values fail the pattern match and are skipped.
                if (oldValue is INotifyCollectionChanged oldCollection)
                    oldCollection.CollectionChanged -= ((FiltersPageContent)bindable).OnFiltersChanged;

                if (newValue is INotifyCollectionChanged newCollection)
                    newCollection.CollectionChanged += ((FiltersPageContent)bindable).OnFiltersChanged;
            });
        public List<BaseFilter> FiltersSource
        {
            get => (List<BaseFilter>)GetValue(FiltersSourceProperty);
            set => SetValue(FiltersSourceProperty, value);
        }

        /// <summary>
        /// The cast makes the default a double, matching the declared property type rather than an
        /// int.
        /// </summary>
        public static readonly BindableProperty GridTextSizeProperty = BindableProperty.Create(
            nameof(GridTextSize),
            typeof(double),
            typeof(FiltersPageContent),
            (double)12);
        public double GridTextSize
        {
            get => (double)GetValue(GridTextSizeProperty);
            set => SetValue(GridTextSizeProperty, value);
        }

        #endregion


        #region -- Private helpers --

        private void OnFiltersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }

        #endregion
    }
}
