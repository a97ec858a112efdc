// Stand-in for android.util: the log, display metrics of the stand-in phone (1080x1920 px at 420
// dpi), dimension conversion, Base64, and the attribute set a view is made with.
using System;
using System.Diagnostics;

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Trace.WriteLine(tag + ": " + msg, "debug");
            // This always returns 0 here. Android returns the number of bytes written.
            return 0;
        }

        public static int Error(string tag, string msg)
        {
            Trace.WriteLine(tag + ": " + msg, "error");
            return 0;
        }
    }

    public enum DisplayMetricsDensity
    {
        Low = 120,
        Medium = 160,
        High = 240,
        D260 = 260,
        D280 = 280,
        D300 = 300,
        Xhigh = 320,
        D340 = 340,
        D360 = 360,
        D400 = 400,
        D420 = 420,
        D440 = 440,
        Xxhigh = 480
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        internal const int PhoneWidth = 1080;
        internal const int PhoneHeight = 1920;
        internal const float PhoneDensity = 2.625f;

        public DisplayMetricsDensity DensityDpi { get; set; }

        public float Density { get; set; }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        internal static DisplayMetrics Phone()
        {
            return new DisplayMetrics
            {
                DensityDpi = DisplayMetricsDensity.D420,
                Density = PhoneDensity,
                WidthPixels = PhoneWidth,
                HeightPixels = PhoneHeight
            };
        }

        internal void CopyFrom(DisplayMetrics other)
        {
            DensityDpi = other.DensityDpi;
            Density = other.Density;
            WidthPixels = other.WidthPixels;
            HeightPixels = other.HeightPixels;
        }
    }

    public enum ComplexUnitType
    {
        Dip = 1,
        Sp = 2
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip:
                case ComplexUnitType.Sp:
                    // Sp uses Density here. Android uses the scaled density, which also follows
                    // the font size setting.
                    return value * metrics.Density;
                default:
                    return value;
            }
        }
    }

    [Flags]
    public enum Base64Flags
    {
        Default = 0
    }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags)
        {
            // The flags are ignored. Bad input throws .NET's FormatException here, where Android
            // throws IllegalArgumentException.
            return Convert.FromBase64String(str);
        }
    }

    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }
}
