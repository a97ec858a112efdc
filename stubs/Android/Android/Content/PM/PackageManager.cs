// Stand-in for android.content.pm: the package manager (this app's version and meta-data, from its
// AndroidManifest.xml), permissions and the manifest enums the code names.
using System.Collections.Generic;
using Android.OS;
using AndroidStandIn;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum PackageInfoFlags
    {
        MetaData = 128
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        SensorPortrait = 7
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        PackageManager()
        {
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }

        static void Check(string packageName)
        {
            if (packageName != Device.Resources.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            Check(packageName);
            return new PackageInfo
            {
                VersionCode = Device.Resources.VersionCode,
                VersionName = Device.Resources.VersionName
            };
        }

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            Check(packageName);
            var info = new ApplicationInfo();
            if ((flags & PackageInfoFlags.MetaData) != 0)
            {
                info.MetaData = new Bundle();
                foreach (var pair in Device.Resources.MetaData)
                {
                    info.MetaData.Put(pair.Key, pair.Value);
                }
            }
            return info;
        }

        // The activities that could take an implicit intent: the stand-in phone has no other apps
        // for these (speech recognition...).
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            return new List<ResolveInfo>();
        }

        // The intent that starts the app's launcher activity.
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName != Device.Resources.PackageName)
            {
                return null;
            }
            // Android's launch intent also carries the MAIN action, the LAUNCHER category and the
            // NewTask flag; here it names only the launcher activity.
            return new Intent(Device.Application, Device.LauncherActivity);
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public Bundle MetaData { get; internal set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        ResolveInfo()
        {
        }
    }
}
