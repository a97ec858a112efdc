// Stand-in for android.os.Environment: the phone's shared storage, a folder "sdcard" in the stand-in
// phone's data folder (beside the app's own files).
using System.IO;
using AndroidStandIn;

namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(Path.Combine(Device.DataDir, "sdcard", type));
        }
    }
}
