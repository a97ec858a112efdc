// Stand-in for android.content.Intent, IntentFilter and the launch flags: what a screen asks the
// phone to open or broadcast, with its extras. An intent names an activity by its managed type; an
// implicit one (an action such as VIEW or SEND) goes to another app of the phone, which the
// stand-in only records.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using AndroidStandIn;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NoHistory = 0x40000000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        ReorderToFront = 0x20000,
        ClearTask = 0x8000
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        internal const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        internal const string ExtraIntent = "android.intent.extra.INTENT";
        internal const string ExtraTitle = "android.intent.extra.TITLE";

        Bundle extras;
        readonly List<string> categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        // The managed class of the component this intent names (null for an implicit intent).
        internal Type ComponentType { get; set; }

        internal string Action { get; set; }

        internal ActivityFlags Flags { get; set; }

        internal string Type { get; set; }

        // The address the intent acts on (a page to view, a file to open).
        public Android.Net.Uri Data { get; private set; }

        internal Bundle Extras
        {
            get { return extras; }
        }

        internal IList<string> Categories
        {
            get { return categories; }
        }

        Bundle Writable
        {
            get { return extras ?? (extras = new Bundle()); }
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetType(string type)
        {
            // Data is kept here, while Android's SetType clears any data set before it.
            Type = type;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent AddCategory(string category)
        {
            categories.Add(category);
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Writable.Put(ExtraIntent, target);
            chooser.Writable.PutString(ExtraTitle, title);
            return chooser;
        }

        // The phone has an app for the common actions (browser, dialer, mail, files); an intent
        // for one of this app's screens resolves to that screen.
        public ComponentName ResolveActivity(PM.PackageManager pm)
        {
            // The package manager is not asked and any action resolves here, even one no app
            // handles; Android gives null when no activity takes the intent.
            return ComponentType != null || Action != null ? new ComponentName() : null;
        }

        public bool HasExtra(string name)
        {
            return extras != null && extras.ContainsKey(name);
        }

        internal object GetExtra(string name)
        {
            return extras?.Get(name);
        }

        public Intent PutExtra(string name, string value)
        {
            Writable.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            Writable.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            Writable.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            Writable.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, double value)
        {
            Writable.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            Writable.Put(name, value);
            return this;
        }

        T Read<T>(string name, T defaultValue)
        {
            return GetExtra(name) is T value ? value : defaultValue;
        }

        public string GetStringExtra(string name)
        {
            return Read<string>(name, null);
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return Read(name, defaultValue);
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            return Read(name, defaultValue);
        }

        public double GetDoubleExtra(string name, double defaultValue)
        {
            return Read(name, defaultValue);
        }

        public IList<string> GetStringArrayListExtra(string name)
        {
            return Read<IList<string>>(name, null);
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            actions.Add(action);
        }

        internal bool HasAction(string action)
        {
            return actions.Contains(action);
        }
    }

    // android.content.IntentSender: what a resolution starts; here only its exception is named.
    public sealed class IntentSender : Java.Lang.Object
    {
        IntentSender()
        {
        }

        public class SendIntentException : Java.Lang.Exception
        {
        }
    }
}
