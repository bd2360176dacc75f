/*
 * Lets a command be attached to any ItemsView as a property. Setting it subscribes one shared
 * static handler to the view's RemainingItemsThresholdReached event, and that handler reads the
 * command back from whichever view raised the event. Other bindable objects store the value but
 * get no subscription.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelnoZa.Views
{
    /// <summary>
    /// Attached ReachItemCommand for an ItemsView (CollectionView): runs the command each time the list
    /// scrolls to its last items (RemainingItemsThresholdReached), to load the next page.
    /// </summary>
    public static class ReachItemsView
    {
        private const int DefaultThreshold = 1;

        public static readonly BindableProperty ReachItemCommandProperty = BindableProperty.CreateAttached("ReachItemCommand",
            typeof(ICommand), typeof(ReachItemsView), null, propertyChanged: OnReachItemCommandChanged);

        public static ICommand GetReachItemCommand(BindableObject view) => (ICommand)view.GetValue(ReachItemCommandProperty);

        public static void SetReachItemCommand(BindableObject view, ICommand value) => view.SetValue(ReachItemCommandProperty, value);

        private static void OnReachItemCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is ItemsView itemsView))
                return;

            // Unsubscribing first keeps a single subscription when the command is replaced, and
            // none when it is cleared to null.
            itemsView.RemainingItemsThresholdReached -= OnRemainingItemsThresholdReached;
            if (newValue == null)
                return;

            // -1 (the default) never raises the event
            if (itemsView.RemainingItemsThreshold < 0)
                itemsView.RemainingItemsThreshold = DefaultThreshold;
            itemsView.RemainingItemsThresholdReached += OnRemainingItemsThresholdReached;
        }

        private static void OnRemainingItemsThresholdReached(object sender, EventArgs e)
        {
            if (!(sender is BindableObject view))
                return;

            var command = GetReachItemCommand(view);
            // Runs only when a command is set and CanExecute(null) returns true. With a null
            // command the comparison is false.
            if (command?.CanExecute(null) == true)
                command.Execute(null);
        }
    }
}
