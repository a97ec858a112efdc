// Stand-in for android.graphics.Rect: a rectangle's four edges (a symbol's bounds, a list item's
// offsets).
namespace Android.Graphics
{
    public class Rect : Java.Lang.Object
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
