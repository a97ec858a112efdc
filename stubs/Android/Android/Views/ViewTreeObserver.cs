// Stand-in for android.view.ViewTreeObserver: listeners for changes of a view tree; the stand-in
// tells scroll-changed listeners when the host scrolls a list of the screen.
using System.Collections.Generic;

namespace Android.Views
{
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        public interface IOnScrollChangedListener
        {
            void OnScrollChanged();
        }

        readonly List<IOnScrollChangedListener> scrollListeners = new List<IOnScrollChangedListener>();

        internal ViewTreeObserver()
        {
        }

        public void AddOnScrollChangedListener(IOnScrollChangedListener listener)
        {
            scrollListeners.Add(listener);
        }

        internal void DispatchScrollChanged()
        {
            foreach (var listener in scrollListeners.ToArray())
            {
                listener.OnScrollChanged();
            }
        }
    }
}
