// Stand-in for androidx.constraintlayout.widget.ConstraintLayout: a layout whose children are
// placed by constraints; here it only holds them.
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
