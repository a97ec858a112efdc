/*
 * Holds public references to a progress bar, a linear layout and two text views, with no behavior
 * of its own.
 */
using Android.Content;
using Android.Widget;

namespace IxtaLia.Helpers
{
    public class ErrorLayout
    {
        public ProgressBar ProgressBar;
        public LinearLayout MainErrorLayout;
        public TextView ErrorTitle;
        public TextView ErrorSubTitle;

    }
}
