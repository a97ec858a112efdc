// Stand-in for android.widget.ImageView: the picture is kept (a resource, a bitmap
// or a drawable), not drawn. A picture loaded from a URL keeps its URL (see the image loaders).
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using AndroidStandIn;

namespace Android.Widget
{
    public class ImageView : Android.Views.View
    {
        public enum ScaleType
        {
            FitXy = 1,
            FitCenter = 3
        }

        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Drawable Drawable { get; private set; }

        internal Bitmap Bitmap { get; private set; }

        // The URL of the picture an image loader put here.
        internal string Url { get; private set; }

        // The image loader's load under way into this view (a newer one replaces it).
        internal object LoadToken { get; set; }

        public void SetImageResource(int resId)
        {
            Drawable = resId == 0 ? null : new Drawable(resId);
            Bitmap = null;
            Url = null;
        }

        public void SetImageBitmap(Bitmap bm)
        {
            Bitmap = bm;
            Drawable = bm == null ? null : new Drawable();
            Url = null;
        }

        internal void SetImageUrl(string url)
        {
            Drawable = new Drawable();
            Bitmap = null;
            Url = url;
        }

        public void SetScaleType(ScaleType scaleType)
        {
        }

        internal override void ApplyAttributes(LayoutAttributes attrs)
        {
            base.ApplyAttributes(attrs);
            int src = Device.Resources.IdOfReference(attrs.Get("src"));
            if (src != 0)
            {
                Drawable = new Drawable(src);
            }
        }

        internal override string DescribeState()
        {
            if (Url != null)
            {
                return "picture " + Url;
            }
            if (Bitmap != null)
            {
                return "picture " + Bitmap.Width + "x" + Bitmap.Height;
            }
            return Drawable != null && Drawable.ResourceId != 0 ? "@" + Device.Resources.KindOf(Drawable.ResourceId) + "/" + Device.Resources.NameOf(Drawable.ResourceId) : null;
        }
    }
}
