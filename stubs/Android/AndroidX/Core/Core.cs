// Stand-in for androidx.core: ContextCompat, ActivityCompat and HtmlCompat (the compat forms of
// the platform calls), FileProvider, NotificationCompat (a notification's builder, recorded by the stand-in
// phone when posted) and NestedScrollView.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Widget;
using AndroidStandIn;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        // Drawables are blank placeholders that remember their resource.
        public static Drawable GetDrawable(Context context, int id)
        {
            if (Device.Resources.KindOf(id) == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            }
            return new Drawable(id);
        }
    }

    // A content address for a file of the app, served by the FileProvider the manifest declares
    // under that authority (as on Android, an authority the manifest lacks is refused).
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!Device.Resources.ProviderAuthorities.Contains(authority))
            {
                throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            }
            // The path is taken relative to the app's data folder, with no root name in front and
            // no check that the file lies under a declared root. The real FileProvider maps the
            // file through the paths its meta-data declares and refuses a file outside them.
            string relative = System.IO.Path.GetRelativePath(Device.DataDir, file.AbsolutePath).Replace('\\', '/');
            return Android.Net.Uri.Parse("content://" + authority + "/" + string.Join("/", System.Array.ConvertAll(relative.Split('/'), System.Uri.EscapeDataString)));
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            activity.RequestPermissions(permissions, requestCode);
        }
    }

    public static class NotificationCompat
    {
        public const int PriorityHigh = 1;

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon)
            {
                // The icon is dropped, so a built notification carries none. Android keeps the
                // icon and will not post a notification that lacks a small icon.
                return this;
            }

            public Builder SetLargeIcon(Bitmap icon)
            {
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetPriority(int priority)
            {
                return this;
            }

            // The stand-in plays no sound.
            public Builder SetSound(Android.Net.Uri sound)
            {
                return this;
            }

            public Builder SetChannelId(string channelId)
            {
                notification.ChannelId = channelId;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder AddAction(Action action)
            {
                notification.Actions.Add((action.Title, action.ActionIntent));
                return this;
            }

            public Builder SetStyle(Style style)
            {
                return this;
            }

            public Notification Build()
            {
                // Gives back the same object on every call, so setters used after Build still
                // change a notification already built. NotificationCompat builds a new one each
                // time.
                return notification;
            }
        }

        public class Action : Java.Lang.Object
        {
            public class Builder : Java.Lang.Object
            {
                readonly Action action;

                public Builder(int icon, string title, PendingIntent intent)
                {
                    action = new Action(title, intent);
                }

                public Action Build()
                {
                    return action;
                }
            }

            Action(string title, PendingIntent intent)
            {
                Title = title;
                ActionIntent = intent;
            }

            internal string Title { get; }

            internal PendingIntent ActionIntent { get; }
        }

        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigPictureStyle : Style
        {
            public BigPictureStyle(Builder builder)
            {
            }

            public BigPictureStyle BigPicture(Bitmap b)
            {
                return this;
            }

            public BigPictureStyle SetSummaryText(string cs)
            {
                return this;
            }
        }

        public class BigTextStyle : Style
        {
            public BigTextStyle(Builder builder)
            {
            }

            public BigTextStyle BigText(string cs)
            {
                return this;
            }

            public BigTextStyle SetBigContentTitle(string title)
            {
                return this;
            }
        }
    }
}

namespace AndroidX.Core.Text
{
    public static class HtmlCompat
    {
        public const int FromHtmlModeLegacy = 0;

        public static ISpanned FromHtml(string source, int flags)
        {
            return Html.FromHtml(source);
        }
    }
}

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
