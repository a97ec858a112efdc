// Stand-in for the platform's R (Android.Resource): the framework resource ids the app names, with
// the platform's values. The stand-in's own layouts for them are in AndroidStandIn.AppResources.
namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Message = 0x0102000b;
            public const int Text1 = 0x01020014;
            public const int Home = 0x0102002c;
        }

        public static class Attribute
        {
            public const int ListDivider = 0x01010214;
            public const int SelectableItemBackground = 0x0101030e;
        }

        public static class Color
        {
            public const int Transparent = 0x0106000d;
        }

        public static class Layout
        {
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }
    }

    // android.Manifest.permission: the permissions the app asks for.
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
