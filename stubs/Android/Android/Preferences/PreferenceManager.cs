// Stand-in for android.preference.PreferenceManager: the app's default shared preferences.
using Android.Content;
using AndroidStandIn;

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return Device.Preferences(Device.Resources.PackageName + "_preferences");
        }
    }
}
