// Stand-in for android.widget's layouts (LinearLayout, RelativeLayout, FrameLayout, TableRow,
// ScrollView, HorizontalScrollView) with their layout params. They hold children in
// order; nothing is measured or drawn.
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public float Weight { get; set; }
        }

        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Orientation Orientation { get; set; }

        /// <summary>
        /// The body is empty, so the gravity is dropped; Android's LinearLayout keeps it and places
        /// its children by it.
        /// </summary>
        public void SetGravity(GravityFlags gravity)
        {
        }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return Orientation == Orientation.Vertical
                ? new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                : new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(LayoutAttributes attrs)
        {
            var lp = attrs.LayoutParams(new LayoutParams(0, 0));
            lp.Weight = attrs.GetFloat("layout_weight", 0);
            return lp;
        }

        internal override void ApplyAttributes(LayoutAttributes attrs)
        {
            base.ApplyAttributes(attrs);
            Orientation = attrs.Get("orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }

        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(LayoutAttributes attrs)
        {
            return attrs.LayoutParams(new LayoutParams(0, 0));
        }
    }

    public class TableRow : LinearLayout
    {
        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }

        public TableRow(Context context) : base(context)
        {
        }

        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// This jumps straight to x, y, while Android's ScrollView animates the scroll.
        /// </summary>
        public void SmoothScrollTo(int x, int y)
        {
            ScrollTo(x, y);
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
