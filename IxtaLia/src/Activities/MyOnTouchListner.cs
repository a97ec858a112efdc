/*
 * Shows a text view whenever the attached view is touched and the email verification setting in
 * the app settings is on. It never consumes the touch.
 */
using Android.Views;
namespace IxtaLia.Activities
{
    class MyOnTouchListner : Java.Lang.Object,View.IOnTouchListener
    {
        View view;
        Android.App.Activity context;
        Android.Widget.TextView text;

        public MyOnTouchListner(View view, Android.Widget.TextView text, Android.App.Activity context)
        {
            this.view = view;
            this.context = context;
            this.text = text;
        }

        public bool OnTouch(View v, MotionEvent e)
        {           
            if (IxtaLialication.Current.AppSettings.isMyAccountEmailVerificationEnabled)
            {
                text.Visibility = ViewStates.Visible;
            }
            // Returning false leaves the touch unconsumed, so the touched view still gets its
            // normal handling, such as taking focus for typing.
            return false;
        }
    }
}
