// Stand-in for android.graphics' plain values and tools: Point, Paint, Canvas, Typeface,
// PorterDuff modes. The stand-in draws nothing; these hold what the code sets.
namespace Android.Graphics
{
    public class Point : Java.Lang.Object
    {
        public int X;
        public int Y;
    }

    public enum PaintFlags
    {
        Left = 0,
        StrikeThruText = 16
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }

        public bool UnderlineText { get; set; }

        public bool AntiAlias { get; set; }
    }

    public sealed class Canvas : Java.Lang.Object
    {
        Canvas()
        {
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1
    }

    public sealed class Typeface : Java.Lang.Object
    {
        Typeface()
        {
        }

        public static Typeface DefaultBold { get; } = new Typeface();
    }

    public static class PorterDuff
    {
        public enum Mode
        {
            SrcIn = 5,
            SrcAtop = 9,
            Multiply = 13
        }
    }
}
