// Stand-in for FlexiMvvm: an observable collection with AddRange, and a weak event subscription.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace FlexiMvvm
{
    // The root namespace is imported by the app without using anything from it.
    internal static class NamespaceMarker { }
}

namespace FlexiMvvm.Collections
{
    public class ObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public ObservableCollection() { }
        public ObservableCollection(IEnumerable<T> collection) : base(collection) { }

        // Adds the items with one Add notification.
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));
            CheckReentrancy();
            var added = items.ToList();
            if (added.Count == 0) return;
            var start = Count;
            foreach (var item in added) Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, start));
        }
    }
}

namespace FlexiMvvm.Weak.Subscriptions
{
    public interface IWeakEventSubscription : IDisposable
    {
    }

    // Subscribes to an event of the source with a handler whose target is held weakly: once the target is collected,
    // the next raise unsubscribes. The event keeps the subscription alive, so callers may drop it.
    public class EventHandlerWeakEventSubscription<TEventSource, TEventArgs> : IWeakEventSubscription
        where TEventSource : class
    {
        readonly WeakReference<TEventSource> _source;
        readonly Action<TEventSource, EventHandler<TEventArgs>> _unsubscribe;
        readonly WeakReference _target;
        readonly MethodInfo _method;
        EventHandler<TEventArgs> _proxy;

        public EventHandlerWeakEventSubscription(
            TEventSource eventSource,
            Action<TEventSource, EventHandler<TEventArgs>> subscribe,
            Action<TEventSource, EventHandler<TEventArgs>> unsubscribe,
            EventHandler<TEventArgs> eventHandler)
        {
            if (eventSource == null) throw new ArgumentNullException(nameof(eventSource));
            if (subscribe == null) throw new ArgumentNullException(nameof(subscribe));
            if (eventHandler == null) throw new ArgumentNullException(nameof(eventHandler));
            _source = new WeakReference<TEventSource>(eventSource);
            _unsubscribe = unsubscribe;
            _target = eventHandler.Target == null ? null : new WeakReference(eventHandler.Target);
            _method = eventHandler.Method;
            _proxy = OnEvent;
            subscribe(eventSource, _proxy);
        }

        void OnEvent(object sender, TEventArgs e)
        {
            var target = _target?.Target;
            if (_target != null && target == null)
            {
                Dispose();
                return;
            }
            try
            {
                _method.Invoke(target, new object[] { sender, e });
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        public void Dispose()
        {
            var proxy = _proxy;
            _proxy = null;
            if (proxy != null && _unsubscribe != null && _source.TryGetTarget(out var source))
                _unsubscribe(source, proxy);
        }
    }
}
