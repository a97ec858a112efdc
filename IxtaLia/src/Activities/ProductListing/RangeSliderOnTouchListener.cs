using Android.Views;

namespace IxtaLia.Activities.ProductListing
{
    /// <summary>
    /// The price slider sits in the filter screen's scrolling layout: while a finger drags it,
    /// the parents are kept from taking the gesture for a scroll. The slider still gets the
    /// touch itself.
    /// </summary>
    public class RangeSliderOnTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        public bool OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.Move:
                    v.Parent?.RequestDisallowInterceptTouchEvent(true);
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    v.Parent?.RequestDisallowInterceptTouchEvent(false);
                    break;
            }
            return false;
        }
    }
}
