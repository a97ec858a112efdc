// Stand-in for Firebase Analytics: events and user properties are recorded on the stand-in phone
// (Phone.Reports), nothing is sent.
using System.Linq;
using Android.Content;
using Android.OS;
using AndroidStandIn;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        FirebaseAnalytics()
        {
        }

        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

        public static FirebaseAnalytics GetInstance(Context context)
        {
            return instance;
        }

        public void LogEvent(string name, Bundle parameters)
        {
            string text = "analytics event " + name;
            if (parameters != null)
            {
                text += " " + string.Join(" ", parameters.KeySet().OrderBy(k => k, System.StringComparer.Ordinal).Select(k => k + "=" + parameters.Get(k)));
            }
            Device.Report(text);
        }

        public void SetUserProperty(string name, string value)
        {
            Device.Report("analytics user property " + name + "=" + value);
        }
    }
}
