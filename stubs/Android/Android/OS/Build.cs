// Stand-in for android.os.Build: the platform version the code branches on. The stand-in phone
// reports Android 10 (API 29).
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        O = 26,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt
            {
                get { return BuildVersionCodes.Q; }
            }
        }
    }
}
