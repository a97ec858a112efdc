// Stand-in for android.view.LayoutInflater: builds a view tree from the app's layout XML (see
// AndroidStandIn.LayoutBuilder for how element names become view classes).
using Android.Content;
using AndroidStandIn;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            return new LayoutBuilder(context).Inflate(resource, root, attachToRoot);
        }
    }

    public class InflateException : Java.Lang.Exception
    {
        internal InflateException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
