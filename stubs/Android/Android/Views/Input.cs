// Stand-in for android.view.MotionEvent, KeyEvent and their codes: the touches and keys the host
// sends to views.
namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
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
    }

    public sealed class KeyEvent : Java.Lang.Object
    {
        internal KeyEvent(KeyEventActions action, Keycode keyCode)
        {
            Action = action;
            KeyCode = keyCode;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }
}
