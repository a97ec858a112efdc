// Stand-in for android.view.animation: animations loaded from the app's anim XML. Nothing moves on
// the stand-in's screen: an animation is over as soon as it starts.
using Android.Content;
using AndroidStandIn;

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        internal Animation()
        {
        }
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            Device.Resources.Xml(id, "anim");
            return new Animation();
        }
    }
}
