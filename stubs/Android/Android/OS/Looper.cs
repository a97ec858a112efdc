// Stand-in for android.os.Looper (MyLooper): the phone's one UI thread (see
// AndroidStandIn.UiLooper), on which lifecycle calls, input and posted work run.
using AndroidStandIn;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        static readonly Looper main = new Looper();

        Looper()
        {
        }

        // The UI thread's looper when called on it; other threads have none.
        public static Looper MyLooper()
        {
            return UiLooper.Instance != null && UiLooper.Instance.IsCurrentThread ? main : null;
        }
    }
}
