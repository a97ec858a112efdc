// Stand-in for android.content.Context and ContextWrapper: the app's handle on the phone (its
// package, resources, preferences, system services, activities, broadcasts and services). Every
// call reaches the stand-in phone (AndroidStandIn.Device).
using System;
using Android.Content.PM;
using Android.Content.Res;
using AndroidStandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";
        public const string WindowService = "window";
        public const string PrintService = "print";

        public virtual Context ApplicationContext
        {
            get { return Device.Application; }
        }

        public virtual string PackageName
        {
            get { return Device.Resources.PackageName; }
        }

        public virtual PackageManager PackageManager
        {
            get { return PackageManager.Instance; }
        }

        public virtual Resources Resources
        {
            get { return Resources.Instance; }
        }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public TypedArray ObtainStyledAttributes(int[] attrs)
        {
            return new TypedArray(attrs.Length);
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            return Device.SystemService(this, name);
        }

        public virtual void StartActivity(Intent intent)
        {
            Device.StartActivity(this, intent, null, -1);
        }

        // Xamarin's shorthand: start the activity of that class.
        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public virtual void SendBroadcast(Intent intent)
        {
            Device.SendBroadcast(intent);
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Device.RegisterReceiver(receiver, filter, this);
            // Always null in this stub; Android returns the current sticky broadcast that matches
            // the filter, if there is one.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            Device.UnregisterReceiver(receiver);
        }

        public virtual ComponentName StartService(Intent service)
        {
            return Device.StartService(this, service);
        }

        public virtual Permission CheckSelfPermission(string permission)
        {
            return Device.IsGranted(permission) ? Permission.Granted : Permission.Denied;
        }
    }

    public class ContextWrapper : Context
    {
        public Context BaseContext
        {
            // Always the application here, unlike Android, where a wrapper gives back the context
            // it was built on.
            get { return Device.Application; }
        }
    }

    // The component an intent resolves to (Intent.ResolveActivity, StartService).
    public sealed class ComponentName : Java.Lang.Object
    {
        internal ComponentName()
        {
        }
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}
