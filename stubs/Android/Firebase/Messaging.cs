// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): the app's messaging service and the
// messages it gets, and the topics it subscribes to. Messages come from the host (Phone.Push): the
// app's FirebaseMessagingService subclass (the [Service] with the MESSAGING_EVENT intent filter)
// hears each in OnMessageReceived, off the UI thread as on Android. A message sent to a topic
// reaches the app only while it is subscribed to that topic.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Messaging
{
    public abstract class FirebaseMessagingService : Service
    {
        internal const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }

        // Firebase's service is started, never bound.
        public sealed override IBinder OnBind(Intent intent)
        {
            return null;
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        // The notification part of a message (a title and body Firebase shows when the app is
        // not in front).
        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }

        readonly Notification notification;

        internal RemoteMessage(string from, IDictionary<string, string> data, Notification notification)
        {
            From = from;
            Data = data;
            this.notification = notification;
        }

        // The sender: "/topics/NAME" for a topic message.
        public string From { get; }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification()
        {
            return notification;
        }
    }

    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        // The topics of the app's install: Firebase keeps them for it, so they outlive a restart
        // of the app on one phone (its data folder); the app on a fresh phone has none.
        readonly HashSet<string> topics = new HashSet<string>();
        string install;

        FirebaseMessaging()
        {
        }

        HashSet<string> Topics()
        {
            if (install != AndroidStandIn.Device.DataDir)
            {
                topics.Clear();
                install = AndroidStandIn.Device.DataDir;
            }
            return topics;
        }

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Android.Gms.Tasks.Task SubscribeToTopic(string topic)
        {
            lock (topics)
            {
                Topics().Add(CheckTopic(topic));
            }
            return Android.Gms.Tasks.Task.FromResult(null);
        }

        public Android.Gms.Tasks.Task UnsubscribeFromTopic(string topic)
        {
            lock (topics)
            {
                Topics().Remove(CheckTopic(topic));
            }
            return Android.Gms.Tasks.Task.FromResult(null);
        }

        internal bool IsSubscribed(string topic)
        {
            lock (topics)
            {
                return Topics().Contains(topic);
            }
        }

        // Topic names are letters, digits and -_.~%
        static string CheckTopic(string topic)
        {
            if (string.IsNullOrEmpty(topic) || !System.Text.RegularExpressions.Regex.IsMatch(topic, "^[a-zA-Z0-9-_.~%]{1,900}$"))
            {
                throw new Java.Lang.IllegalArgumentException("Invalid topic name: " + topic);
            }
            return topic;
        }
    }
}
