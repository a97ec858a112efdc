// Stand-in for android.content.res: the app's resources (strings, arrays, colours, dimensions, raw
// files) read from the files embedded in the app assembly (AndroidStandIn.AppResources), the
// phone's configuration and display, styled attributes and colour state lists.
using System.IO;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using AndroidStandIn;

namespace Android.Content.Res
{
    public sealed class Resources : Java.Lang.Object
    {
        Resources()
        {
        }

        internal static readonly Resources Instance = new Resources();

        readonly Configuration configuration = new Configuration();
        readonly DisplayMetrics displayMetrics = DisplayMetrics.Phone();

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        public Configuration Configuration
        {
            get { return configuration; }
        }

        public DisplayMetrics DisplayMetrics
        {
            get { return displayMetrics; }
        }

        public string GetString(int id)
        {
            return Device.Resources.GetString(id);
        }

        public string[] GetStringArray(int id)
        {
            return Device.Resources.GetStringArray(id);
        }

        public int GetDimensionPixelSize(int id)
        {
            return (int)(Device.Resources.GetDimension(id) + 0.5f);
        }

        // The kind of a resource ("string", "raw"...).
        public string GetResourceTypeName(int id)
        {
            return Device.Resources.KindOf(id) ?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
        }

        public Stream OpenRawResource(int id)
        {
            return Device.Resources.Open(id);
        }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return Device.Resources.IdOf(defType, defPackage == "android" ? "android:" + name : name);
        }

        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
        }
    }

    public sealed class Configuration : Java.Lang.Object
    {
        internal Configuration()
        {
        }

        // The stand-in phone is a 411 dp wide handset.
        public int SmallestScreenWidthDp
        {
            get { return 411; }
        }

        // The locale the resources are for (the app's resources have one language, so it only
        // changes what the app reads back).
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
    }

    // Theme attributes asked for by ObtainStyledAttributes; the stand-in's theme defines none, so
    // each gives its default, and drawables are blank.
    public sealed class TypedArray : Java.Lang.Object
    {
        readonly int length;

        internal TypedArray(int length)
        {
            this.length = length;
        }

        public int GetResourceId(int index, int defValue)
        {
            return defValue;
        }

        public Drawable GetDrawable(int index)
        {
            return index < length ? new ColorDrawable(Color.Transparent) : null;
        }

        public void Recycle()
        {
        }
    }

    public sealed class ColorStateList : Java.Lang.Object
    {
        ColorStateList()
        {
        }

        public static ColorStateList ValueOf(Color color)
        {
            return new ColorStateList();
        }
    }
}
