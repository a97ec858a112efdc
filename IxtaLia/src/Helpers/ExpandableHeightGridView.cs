/*
 * A GridView that, when expanded, measures to the full height of its items instead of scrolling,
 * so it can sit inside a scrolling parent. SetExpanded only stores the flag; the new height takes
 * effect at the next measure pass.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace IxtaLia.Helpers
{
    public class ExpandableHeightGridView : GridView
    {
        private bool expanded = false;
        public ExpandableHeightGridView(Context context) : base(context)
        {
        }

        public ExpandableHeightGridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ExpandableHeightGridView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }
        public bool isExpanded()
        {
            return expanded;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (isExpanded())
            {
                // int.MaxValue >> 2 is the largest size that fits in a MeasureSpec's 30 size bits.
                // With AtMost, the grid can grow as tall as its items need.
                int expandSpec = MeasureSpec.MakeMeasureSpec(int.MaxValue >> 2, MeasureSpecMode.AtMost);
                base.OnMeasure(widthMeasureSpec, expandSpec);

                ViewGroup.LayoutParams par = LayoutParameters;
                // The measured height is written back into the layout params so the parent lays
                // the grid out at its full height. This assumes LayoutParameters is already set.
                par.Height = MeasuredHeight;
            }
            else
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }            
        }

        public void SetExpanded(bool expanded)
        {
            this.expanded = expanded;
        }

    }
}
