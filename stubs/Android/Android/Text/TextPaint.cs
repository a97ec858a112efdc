// Stand-in for android.text.TextPaint: the paint a span may change before its text is drawn.
using Android.Graphics;

namespace Android.Text
{
    public class TextPaint : Paint
    {
        internal TextPaint()
        {
        }

        public int LinkColor { get; set; }
    }
}
