// Stand-in for Xamarin.CommunityToolkit: ObservableRangeCollection, range changes with a single notification.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>
    /// Stands in for Xamarin.CommunityToolkit's ObservableRangeCollection, which adds, removes or
    /// replaces a range of items and raises one notification for the whole change.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection() { }
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection) { }

        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            if (notificationMode != NotifyCollectionChangedAction.Add && notificationMode != NotifyCollectionChangedAction.Reset)
                throw new ArgumentException("Mode must be either Add or Reset for AddRange.", nameof(notificationMode));
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            CheckReentrancy();
            var start = Count;
            var added = collection.ToList();
            foreach (var item in added) Items.Add(item);
            if (added.Count == 0) return;
            if (notificationMode == NotifyCollectionChangedAction.Reset) RaiseReset();
            else RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, start));
        }

        public void RemoveRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Reset)
        {
            if (notificationMode != NotifyCollectionChangedAction.Remove && notificationMode != NotifyCollectionChangedAction.Reset)
                throw new ArgumentException("Mode must be either Remove or Reset for RemoveRange.", nameof(notificationMode));
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            CheckReentrancy();
            var removed = new List<T>();
            foreach (var item in collection)
                if (Items.Remove(item)) removed.Add(item);
            if (removed.Count == 0) return;
            if (notificationMode == NotifyCollectionChangedAction.Reset) RaiseReset();
            else RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed));
        }

        public void Replace(T item) => ReplaceRange(new[] { item });

        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            CheckReentrancy();
            var hadItems = Items.Count > 0;
            Items.Clear();
            foreach (var item in collection) Items.Add(item);
            if (hadItems || Items.Count > 0) RaiseReset();
        }

        void RaiseReset() => RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

        void RaiseChanged(NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(e);
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    // Imported by the app without using anything from it.
    internal static class NamespaceMarker { }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>
    /// These namespaces hold only an empty marker type here; the toolkit's real namespaces hold its
    /// extensions, helpers and view options, none of which exist in this stub.
    /// </summary>
    internal static class NamespaceMarker { }
}

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    internal static class NamespaceMarker { }
}
