// Stand-in for androidx.coordinatorlayout.widget.CoordinatorLayout: a frame that lays its children
// over each other (and the place a snackbar shows in).
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
