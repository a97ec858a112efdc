// Stand-in for android.provider.Settings: the actions that open the phone's settings pages (another
// app of the phone: the stand-in records the request).
namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}
