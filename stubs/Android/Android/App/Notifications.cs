// Stand-in for android.app's notifications: NotificationManager keeps what the app posts (the
// stand-in phone's list of notifications), channels, and the PendingIntent a notification starts
// when tapped.
using System;
using System.Collections.Generic;
using Android.Content;
using AndroidStandIn;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000
    }

    public enum NotificationImportance
    {
        High = 4
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly PendingIntentFlags flags;
        bool sent;

        PendingIntent(Context context, Intent intent, PendingIntentFlags flags)
        {
            Context = context;
            Intent = intent;
            this.flags = flags;
        }

        internal Context Context { get; }

        internal Intent Intent { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // requestCode and flags are not matched here, so each call makes a new PendingIntent;
            // Android gives back the existing one for an equal intent and request code.
            return new PendingIntent(context, intent, flags);
        }

        // The system starts the intent's activity for the app; a one-shot intent works once.
        internal void Send()
        {
            if (sent && (flags & PendingIntentFlags.OneShot) != 0)
            {
                return;
            }
            sent = true;
            Device.StartFromSystem(Intent);
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string ChannelId { get; set; }

        internal string Title { get; set; }

        internal string Text { get; set; }

        internal bool AutoCancel { get; set; }

        internal PendingIntent ContentIntent { get; set; }

        internal List<(string Title, PendingIntent Intent)> Actions { get; } = new List<(string, PendingIntent)>();
    }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The id, name and importance are dropped here, and CreateNotificationChannel does
        /// nothing; Android registers the channel with the system.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        NotificationManager()
        {
        }

        public static NotificationManager FromContext(Context context)
        {
            return Instance;
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        public void Notify(int id, Notification notification)
        {
            Device.PostNotification(id, notification);
        }

        public void Cancel(int id)
        {
            Device.CancelNotification(id);
        }
    }
}
