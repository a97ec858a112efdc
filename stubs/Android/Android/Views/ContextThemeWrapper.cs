// Stand-in for android.view.ContextThemeWrapper: a context with a theme (an activity's). The
// stand-in draws nothing, so a theme changes nothing.
using Android.Content;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public virtual void SetTheme(int resId)
        {
        }
    }
}
