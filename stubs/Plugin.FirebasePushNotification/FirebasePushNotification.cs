// Stand-in for Plugin.FirebasePushNotification: the push service, whose token and messages the device supplies (Send* methods)
// once the app's start has initialized it; a tapped message reaches the app as the intent its activity hands to ProcessIntent.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public enum NotificationCategoryType { Default, Custom, Dismiss }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "", NotificationCategoryType type = NotificationCategoryType.Default)
        {
            Data = data; Identifier = identifier; Type = type;
        }

        public IDictionary<string, object> Data { get; }
        public string Identifier { get; }
        public NotificationCategoryType Type { get; }
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);
    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);
    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public interface IFirebasePushNotification
    {
        string Token { get; }
        string[] SubscribedTopics { get; }

        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        void Subscribe(string topic);
        void Subscribe(string[] topics);
        void Unsubscribe(string topic);
        void RegisterForPushNotifications();
        void UnregisterForPushNotifications();
    }

    // The device's side: it gives the token and delivers or opens messages through the Send* methods.
    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        readonly List<string> _topics = new List<string>();

        public string Token { get; private set; }
        public string[] SubscribedTopics { get { lock (_topics) return _topics.ToArray(); } }
        public bool IsRegistered { get; private set; } = true;

        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        /// <summary>
        /// This stub only keeps topics in a list. The plugin also subscribes the device to each
        /// topic through Firebase Messaging.
        /// </summary>
        public void Subscribe(string topic) { lock (_topics) if (!_topics.Contains(topic)) _topics.Add(topic); }
        public void Subscribe(string[] topics) { foreach (var topic in topics) Subscribe(topic); }
        public void Unsubscribe(string topic) { lock (_topics) _topics.Remove(topic); }
        public void RegisterForPushNotifications() => IsRegistered = true;
        public void UnregisterForPushNotifications() { IsRegistered = false; Token = null; }

        public bool IsInitialized { get; private set; }

        // Android: the app's start initializes the plugin, before which no token or message reaches the app.
        public static void Initialize(Android.Content.Context context, bool resetToken) => CrossFirebasePushNotification.Device.IsInitialized = true;

        // Android: the activity hands over the intent it was started or brought back with; a tapped message's intent
        // carries the message's data as extras, and opens it.
        public static void ProcessIntent(Android.App.Activity activity, Android.Content.Intent intent)
        {
            var manager = CrossFirebasePushNotification.Device;
            if (intent is null || intent.Extras.Count == 0 || !manager.IsInitialized) return;
            var data = new Dictionary<string, object>(intent.Extras);
            manager.OnNotificationOpened?.Invoke(manager, new FirebasePushNotificationResponseEventArgs(data));
        }

        // Device hooks.
        // A new phone: no handler, token or topic yet, and the plugin not initialized.
        public void Reset()
        {
            OnTokenRefresh = null;
            OnNotificationReceived = null;
            OnNotificationOpened = null;
            Token = null;
            IsInitialized = false;
            lock (_topics) _topics.Clear();
        }

        public void SendTokenRefresh(string token)
        {
            if (!IsInitialized) return;
            Token = token;
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        public void SendNotificationReceived(IDictionary<string, object> data)
        {
            if (IsInitialized) OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }
    }

    public static class CrossFirebasePushNotification
    {
        static readonly FirebasePushNotificationManager Manager = new FirebasePushNotificationManager();

        public static bool IsSupported => true;
        public static IFirebasePushNotification Current => Manager;

        // The same object as Current, with the device's Send* methods.
        public static FirebasePushNotificationManager Device => Manager;
    }
}
