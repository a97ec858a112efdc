/*
 * Receives Firebase Cloud Messaging messages and turns each one into an Android notification or a
 * silent action. OnMessageReceived sends topic messages and messages with a data payload to
 * ProcessMessage. Anything else goes to SendDisplayNotification, which shows the message's
 * notification part. ProcessMessage needs a notification_group entry in the data. Its value picks
 * either a visible notification built by SendNotification, which opens
 * NotificationHandlingActivity with the data entries as extras, or a silent task: starting
 * ConfigService, clearing cached preference strings, or logging the user out. A message without
 * that entry falls back to SendDisplayNotification.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;
using Java.Lang;
using System;
using IxtaLia;
using IxtaLia.Activities;
using IxtaLia.Helpers;
using IxtaLia.Services;

namespace FCMNotifications
{
    /// <summary>
    /// Exported with the MESSAGING_EVENT intent filter so the Firebase library can deliver incoming
    /// messages to this service.
    /// </summary>
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        // Keys looked up in the message's data payload. notification_group picks the branch in
        // ProcessMessage, and every visible notification needs both message and title.
        internal const string KEY_NOTIFICATION_GROUP = "notification_group";
        internal const string KEY_MESSAGE = "message";
        internal const string KEY_TITLE = "title";
        internal const string KEY_REMOTE_CONFIG_FETCH_MODE = "fetch_mode";
        internal const string KEY_CONFIG_TO_RUN = "config_to_run";
        internal const string KEY_BOX_ID = "box_id";
        internal const string KEY_SEARCH_KEY = "search";
        internal const string KEY_BLOG_ID = "blog_id";

        // Values of notification_group that ProcessMessage handles. Any other value matches no
        // case, so the message has no effect.
        internal const string VALUE_APP_UPDATE = "app_update";
        internal const string VALUE_PRODUCT_DETAIL = "product_detail";
        internal const string VALUE_PRODUCT_LISTING = "product_listing";
        internal const string VALUE_BLOG_DETAIL = "blog_detail";
        internal const string VALUE_LOGOUT = "logout";
        private const string VALUE_CONFIG_FETCH = "config_fetchg";
        private const string VALUE_CACHE_CLEAR = "cache_clear";

        // Each is used as the notification id passed to Notify, so a new message of the same group
        // replaces the one before it. Each is also stored as the notification_id extra, which
        // tells NotificationHandlingActivity which group it is handling.
        internal static readonly int APP_UPDATE_KEY = 1000;
        internal static readonly int PRODUCT_DETAIL_KEY = 2000;
        internal static readonly int PRODUCT_LISTING_KEY = 3000;
        internal static readonly int BLOG_ID_KEY = 4000;

        // Used as both the id and the visible name of the one channel that both notification paths
        // post to.
        private const string NOTIFICATION_CHANNEL = "JALTENOR";
        private const string TAG = "MyFirebaseMsgService";
        private const string notification_id = "notification_id";

        // The refreshed registration token is only passed to the base implementation; nothing here
        // stores or sends it.
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            // Any exception thrown while handling the message is caught below and discarded, so
            // that message gives no notification and no action. Examples are int.Parse on a
            // non-numeric minVersion, or a failed image load in SendNotification.
            try
            {
                // Topic messages go to ProcessMessage even when their data is empty. A message
                // with no notification_group entry still ends up in SendDisplayNotification from
                // there.
                if (message.From.StartsWith("/topics/"))
                {
                    // This is a topic message
                    ProcessMessage(message);
                }
                else if (message.Data != null && message.Data.Count > 0)
                {
                    ProcessMessage(message);
                }
                else
                {
                    // Reached for direct messages with no data entries; only their notification
                    // part, when present, is shown.
                    SendDisplayNotification(message);
                }
            }
            catch (System.Exception)
            {
            }
        }

        // Shows a plain title-and-body notification taken from the message's notification part,
        // and opens SplashActivity when tapped. Does nothing when the message or its notification
        // part is null.
        private void SendDisplayNotification(RemoteMessage message)
        {
            if (message != null && message.GetNotification() != null)
            {
                var intent = new Intent(this, typeof(SplashActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                var pendingIntent = PendingIntent.GetActivity(this, 10, intent, PendingIntentFlags.OneShot);

                var notificationBuilder = new NotificationCompat.Builder(this, NOTIFICATION_CHANNEL)
                .SetSmallIcon(Resource.Drawable.ic_notification)
                .SetContentTitle(message.GetNotification().Title)
                .SetContentText(message.GetNotification().Body)
                .SetAutoCancel(true)
                .SetPriority(NotificationCompat.PriorityHigh)
                .SetContentIntent(pendingIntent).SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.jaltenor_icon));


                var notificationManager = NotificationManager.FromContext(this);

                // Notification channels exist only from Android 8.0 (API 26), and there a
                // notification posted to a channel that was never created is not shown. Creating a
                // channel that already exists keeps the existing one.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    var notificationChannel = new NotificationChannel(NOTIFICATION_CHANNEL, NOTIFICATION_CHANNEL, NotificationImportance.High);
                    notificationManager.CreateNotificationChannel(notificationChannel);
                }
                // The notification id is always 10, so each display notification replaces the one
                // shown before.
                notificationManager.Notify(10, notificationBuilder.Build());
            }
        }
        private void ProcessMessage(RemoteMessage message)
        {
            // Without a notification_group entry the message can't be routed, so it is shown as a
            // plain display notification instead.
            if (ValidateNotificationMessage(message))
            {
                var intent = new Intent(this, typeof(NotificationHandlingActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.AddFlags(ActivityFlags.NewTask);
                NotificationCompat.Action action = null;

                // Every data entry is copied into the intent under its own key. This lets
                // NotificationHandlingActivity read box_id, search, blog_id and the rest as they
                // arrived.
                foreach (string key in message.Data.Keys)
                {
                    intent.PutExtra(key, message.Data[key]);
                }
                // The switch has no default, so a group value with no matching case does nothing.
                switch (message.Data[KEY_NOTIFICATION_GROUP])
                {
                    // Visible groups need title and message. product_detail, product_listing and
                    // blog_detail also need their target key (box_id, search or blog_id); without
                    // it the message is dropped.
                    case VALUE_APP_UPDATE:
                        if (ValidateMessageKey(message))
                        {
                            intent.PutExtra(notification_id, APP_UPDATE_KEY);
                            PendingIntent.GetActivity(this, APP_UPDATE_KEY, intent, PendingIntentFlags.OneShot);
                            SendNotification(message, action, intent, APP_UPDATE_KEY);
                        }
                        break;
                    case VALUE_PRODUCT_DETAIL:
                        if (ValidateMessageKey(message) && message.Data.ContainsKey(KEY_BOX_ID))
                        {
                            intent.PutExtra(notification_id, PRODUCT_DETAIL_KEY);
                            PendingIntent.GetActivity(this, PRODUCT_DETAIL_KEY, intent, PendingIntentFlags.OneShot);
                            SendNotification(message, action, intent, PRODUCT_DETAIL_KEY);
                        }
                        break;
                    case VALUE_PRODUCT_LISTING:
                        if (ValidateMessageKey(message) && message.Data.ContainsKey(KEY_SEARCH_KEY))
                        {
                            intent.PutExtra(notification_id, PRODUCT_LISTING_KEY);
                            PendingIntent.GetActivity(this, PRODUCT_LISTING_KEY, intent, PendingIntentFlags.OneShot);
                            SendNotification(message, action, intent, PRODUCT_LISTING_KEY);
                        }
                        break;
                    case VALUE_BLOG_DETAIL:
                        if (ValidateMessageKey(message) && message.Data.ContainsKey(KEY_BLOG_ID))
                        {
                            intent.PutExtra(notification_id, BLOG_ID_KEY);
                            PendingIntent.GetActivity(this, PRODUCT_LISTING_KEY, intent, PendingIntentFlags.OneShot);
                            SendNotification(message, action, intent, BLOG_ID_KEY);
                        }
                        break;
                    // Silent: passes the payload's config_to_run value to ConfigService and shows
                    // nothing.
                    case VALUE_CONFIG_FETCH:
                        if (ValidateSilentMessageKey(message) && message.Data.ContainsKey(KEY_CONFIG_TO_RUN))
                        {
                            var configIntent = new Intent(this, typeof(ConfigService));
                            configIntent.PutExtra(ConfigService.CONFIG_TO_RUN, message.Data[KEY_CONFIG_TO_RUN]);
                            this.StartService(configIntent);
                        }
                        break;
                    case VALUE_CACHE_CLEAR:
                        // Silent: sets ten preference strings to null, namely five caches and
                        // their five expiration times. If an exception occurs part-way, the
                        // remaining entries keep their values and the exception is ignored.
                        if (ValidateSilentMessageKey(message))
                        {
                            try
                            {
                                PreferenceHelper preferenceHelper = PreferenceHelper.With(this);
                                preferenceHelper.PutString("blogFeedDataCacheExpirationTime", null);
                                preferenceHelper.PutString("homeScreenBannerCacheExpirationTime", null);
                                preferenceHelper.PutString("hotProductsCacheExpirationTime", null);
                                preferenceHelper.PutString("topSellersCacheExpirationTime", null);
                                preferenceHelper.PutString("mostWantedCacheExpirationTime", null);
                                preferenceHelper.PutString("homeScreenBannerCache", null);
                                preferenceHelper.PutString("hotProductsCache", null);
                                preferenceHelper.PutString("topSellersCache", null);
                                preferenceHelper.PutString("mostWantedCache", null);
                                preferenceHelper.PutString("blogFeedDataCache", null);
                            }
                            catch (System.Exception)
                            {

                            }

                        }
                        break;
                    case VALUE_LOGOUT:
                        // Acts only when the stored, decrypted isLoggedIn flag is true. It clears
                        // the user session and both checkout data sets and shows nothing. Unlike
                        // the visible groups, it needs no other keys.
                        if (PreferenceHelper.With(this).GetDecryptedBoolean("isLoggedIn", false))
                        {
                            UserSession.ClearUserDetails(this);
                            IxtaLialication.Current.CheckoutData.LanraNiaData = null;
                            IxtaLialication.Current.CheckoutData.WeSellData = null;
                        }
                        break;
                }
            }
            else
            {
                SendDisplayNotification(message);
            }

        }

        // True when the data has a notification_group entry, which ProcessMessage reads right
        // after this check.
        private bool ValidateNotificationMessage(RemoteMessage message)
        {
            if (message.Data.ContainsKey(KEY_NOTIFICATION_GROUP))
            {
                return true;
            }
            return false;
        }

        // Checks for title and message, the two keys SendNotification reads without its own
        // checks.
        private bool ValidateMessageKey(RemoteMessage message)
        {
            if (message.Data.ContainsKey(KEY_MESSAGE) && message.Data.ContainsKey(KEY_TITLE))
            {
                return true;
            }
            return false;
        }

        private bool ValidateSilentMessageKey(RemoteMessage message)
        {
            if (message.Data.ContainsKey(KEY_NOTIFICATION_GROUP))
            {
                return true;
            }
            return false;
        }

        // Builds and posts the notification for a routed data message, unless the message's
        // minVersion is above the installed version code. The action argument is replaced when the
        // data has button_text.
        private void SendNotification(RemoteMessage message, NotificationCompat.Action action, Intent intent, int notificationId)
        {
            // Each call gets a new request code, taken from the current time cast to int. This
            // keeps the PendingIntent from matching one made earlier for an intent with different
            // extras, since intents that differ only in extras count as equal.
            int id = (int)JavaSystem.CurrentTimeMillis();

            var pendingIntent = PendingIntent.GetActivity(this, id , intent, PendingIntentFlags.OneShot);

            // Example: minVersion "42" with installed version code 40 stores 42 under minVersion,
            // broadcasts the IxtaLia.Receiver.AppUpdateReceiver action and returns with no
            // notification. With version code 42 or higher, the notification is built as usual.
            if (message.Data.ContainsKey("minVersion"))
            {
                int minVersion = int.Parse(message.Data["minVersion"]);
                if (PackageManager.GetPackageInfo(PackageName, 0).VersionCode < minVersion)
                {
                    PreferenceHelper.With(this).PutInt("minVersion", minVersion);
                    var intentFilter = new Intent("IxtaLia.Receiver.AppUpdateReceiver");
                    SendBroadcast(intentFilter);
                    return;
                }
            }

            // Plays the device's default notification sound; the channel is set by id, so it must
            // exist on Android 8.0 and later.
            var defaultSoundUri = Android.Media.RingtoneManager.GetDefaultUri(RingtoneType.Notification);

            var notificationBuilder = new NotificationCompat.Builder(this)
                                      .SetContentTitle(message.Data[KEY_TITLE])
                                      .SetContentIntent(pendingIntent)
                                      .SetContentText(message.Data[KEY_MESSAGE])
                                      .SetChannelId(NOTIFICATION_CHANNEL)
                                      .SetAutoCancel(true)
                                      .SetSound(defaultSoundUri).SetSmallIcon(Resource.Drawable.ic_notification)
                                      .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.jaltenor_icon));


            if (message != null && message.Data != null && message.Data.ContainsKey("button_text"))
            {
                // The button uses the same PendingIntent as the notification body, so tapping
                // either one opens NotificationHandlingActivity with the same extras.
                action = new NotificationCompat.Action.Builder(Android.Resource.Color.Transparent, message.Data["button_text"], pendingIntent).Build();
                notificationBuilder.AddAction(action);
            }

            if (message.Data.ContainsKey("image"))
            {
                NotificationCompat.BigPictureStyle bigPicStyle = new NotificationCompat.BigPictureStyle(notificationBuilder);
                // Picasso's Get loads the image synchronously on the calling thread. The message
                // text becomes the summary line under the expanded picture.
                Bitmap bitmap = Square.Picasso.Picasso.Get().Load(message.Data["image"]).Get();
                bigPicStyle.BigPicture(bitmap);
                bigPicStyle.SetSummaryText(message.Data[KEY_MESSAGE]);
                notificationBuilder.SetStyle(bigPicStyle);
            }
            else
            {
                // Without an image, the expanded view shows the full message text, which the
                // collapsed view may cut short.
                NotificationCompat.BigTextStyle bigTextStyle = new NotificationCompat.BigTextStyle(notificationBuilder);
                bigTextStyle.BigText(message.Data[KEY_MESSAGE]);
                bigTextStyle.SetBigContentTitle(message.Data[KEY_TITLE]);
                notificationBuilder.SetStyle(bigTextStyle);
            }

            var notificationManager = NotificationManager.FromContext(this);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var notificationChannel = new NotificationChannel(NOTIFICATION_CHANNEL, NOTIFICATION_CHANNEL, NotificationImportance.High);
                notificationManager.CreateNotificationChannel(notificationChannel);
            }

            // Posted under the group's fixed id. For example, a second product_detail message (id
            // 2000) replaces the first if it is still shown.
            notificationManager.Notify(notificationId, notificationBuilder.Build());
        }
    }
}
