// Stand-in for android.text.style's spans: how part of a text looks (kept, not drawn) or what it
// does when tapped (ClickableSpan: the host can tap it, see Phone.Tap).
using Android.Graphics;
using Android.Views;
using AndroidStandIn;

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
    }

    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);

        public virtual void UpdateDrawState(TextPaint ds)
        {
            ds.UnderlineText = true;
        }
    }

    // A link of HTML text: tapping it opens the address in the phone's browser.
    internal sealed class URLSpan : ClickableSpan
    {
        readonly string url;

        internal URLSpan(string url)
        {
            this.url = url;
        }

        public override void OnClick(View widget)
        {
            Device.OpenExternal("VIEW " + url);
        }
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color)
        {
        }
    }

    public class RelativeSizeSpan : CharacterStyle
    {
        public RelativeSizeSpan(float proportion)
        {
        }
    }

    public class UnderlineSpan : CharacterStyle
    {
    }
}
