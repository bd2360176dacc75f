// Stand-in for Plugin.FirebasePushNotification: the push service, whose token and messages the device supplies (Send* methods).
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

        public void Subscribe(string topic) { lock (_topics) if (!_topics.Contains(topic)) _topics.Add(topic); }
        public void Subscribe(string[] topics) { foreach (var topic in topics) Subscribe(topic); }
        public void Unsubscribe(string topic) { lock (_topics) _topics.Remove(topic); }
        public void RegisterForPushNotifications() => IsRegistered = true;
        public void UnregisterForPushNotifications() { IsRegistered = false; Token = null; }

        // Device hooks.
        // A new phone: no handler, token or topic yet.
        public void Reset()
        {
            OnTokenRefresh = null;
            OnNotificationReceived = null;
            OnNotificationOpened = null;
            Token = null;
            lock (_topics) _topics.Clear();
        }

        public void SendTokenRefresh(string token)
        {
            Token = token;
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        public void SendNotificationReceived(IDictionary<string, object> data) =>
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));

        public void SendNotificationOpened(IDictionary<string, object> data, string identifier = "", NotificationCategoryType type = NotificationCategoryType.Default) =>
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data, identifier, type));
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
