// Stand-in for android.widget.ProgressBar and RatingBar: progress kept as set; a rating bar's
// progress drawable has its three layers (background, secondary, progress) to tint.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using AndroidStandIn;

namespace Android.Widget
{
    public class ProgressBar : Android.Views.View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Indeterminate { get; set; } = true;

        public Drawable ProgressDrawable { get; set; } = new Drawable();
    }

    public class RatingBar : ProgressBar
    {
        public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Indeterminate = false;
            ProgressDrawable = new LayerDrawable(new[] { new Drawable(), new Drawable(), new Drawable() });
        }

        public float Rating { get; set; }

        internal override string DescribeState()
        {
            return "rating=" + Rating.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
