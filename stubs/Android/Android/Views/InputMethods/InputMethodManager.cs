// Stand-in for android.view.inputmethod: the phone's soft keyboard (shown or hidden, nothing more)
// and the editor actions a text field sends.
namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Done = 6
    }

    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1
    }

    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();

        InputMethodManager()
        {
        }

        internal bool KeyboardShown { get; private set; }

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            bool was = KeyboardShown;
            KeyboardShown = false;
            return was;
        }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            // This shows the keyboard whatever the view or flags and always returns true. Android
            // can refuse, as it does for a view without focus.
            KeyboardShown = true;
            return true;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
            KeyboardShown = !KeyboardShown;
        }
    }
}
