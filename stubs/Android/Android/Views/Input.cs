// Stand-in for android.view.MotionEvent, KeyEvent and their codes: the touches and keys the host
// sends to views.
namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public enum Keycode
    {
        Back = 4,
        Enter = 66
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action)
        {
            Action = action;
        }

        public MotionEventActions Action { get; }

        // The host's taps land at the view's top left corner.
        public float GetX()
        {
            return 0;
        }

        public float GetY()
        {
            return 0;
        }
    }

    public sealed class KeyEvent : Java.Lang.Object
    {
        internal KeyEvent(Keycode keyCode)
        {
            KeyCode = keyCode;
        }

        public Keycode KeyCode { get; }
    }
}
