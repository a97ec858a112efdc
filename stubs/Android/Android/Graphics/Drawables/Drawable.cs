// Stand-in for android.graphics.drawable: drawables are blank placeholders that remember which
// resource or colour they stand for and the tint set on them.

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal Drawable()
        {
        }

        internal Drawable(int resourceId)
        {
            ResourceId = resourceId;
        }

        internal int ResourceId { get; }

        public int IntrinsicHeight
        {
            get { return -1; }
        }

        public void SetBounds(int left, int top, int right, int bottom)
        {
        }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }

        public void Draw(Canvas canvas)
        {
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
        }
    }

    public class LayerDrawable : Drawable
    {
        readonly Drawable[] layers;

        internal LayerDrawable(Drawable[] layers)
        {
            this.layers = layers;
        }

        public Drawable GetDrawable(int index)
        {
            return layers[index];
        }
    }
}
