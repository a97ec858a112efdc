// Stand-in for android.widget.Toast: a short message over the screen. Shown, it stays on the
// phone's screen (Phone.Screen shows the last one) for its duration (2 s short, 3.5 s long).
using Android.Content;
using Android.Views;
using AndroidStandIn;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        Window window;

        public Toast(Context context)
        {
        }

        public ToastLength Duration { get; set; }

        public View View { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            var toast = new Toast(context) { Duration = duration };
            toast.View = new TextView(context) { Text = text };
            return toast;
        }

        public void SetText(string s)
        {
            ((TextView)View).Text = s;
        }

        public void Show()
        {
            // Only the UI thread passes this check, while Android lets any thread that has
            // prepared a Looper show a toast.
            if (!UiLooper.Instance.IsCurrentThread)
            {
                throw new Java.Lang.RuntimeException("Can't toast on a thread that has not called Looper.prepare()");
            }
            if (View == null)
            {
                throw new Java.Lang.RuntimeException("setView must have been called");
            }
            window?.SetContent(null);
            window = new Window();
            window.SetContent(View);
            var shownWindow = window;
            Device.ShowToast(this);
            UiLooper.Instance.Post(() => shownWindow.SetContent(null), Duration == ToastLength.Long ? 3500 : 2000, this);
        }

        public void Cancel()
        {
            UiLooper.Instance.RemoveAll(this);
            window?.SetContent(null);
            window = null;
        }
    }

    // The date a DatePickerDialog shows (month 0-based, as Android counts).
    public class DatePicker : FrameLayout
    {
        internal DatePicker(Context context) : base(context)
        {
        }

        internal int Year { get; private set; }

        internal int Month { get; private set; }

        internal int DayOfMonth { get; private set; }

        internal void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
        }

        internal override string DescribeState()
        {
            return Year.ToString("D4") + "-" + (Month + 1).ToString("D2") + "-" + DayOfMonth.ToString("D2");
        }
    }
}
