// Stand-in for android.text.method's movement methods: how a TextView reacts to taps and scrolling
// in its text (links clickable, text scrollable).
namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        static readonly LinkMovementMethod instance = new LinkMovementMethod();

        LinkMovementMethod()
        {
        }

        public static IMovementMethod Instance
        {
            get { return instance; }
        }
    }

    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }
}
