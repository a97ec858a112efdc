// Stand-in for Mono.Android's Android.Graphics.Rect (android.graphics.Rect): a rectangle's four edges.
// Written on the zbar branch only so that 003_ZBar (Symbol.Bounds) builds there; the android branch owns
// Android.Graphics, and its Rect takes this one's place when the branches are merged.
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
