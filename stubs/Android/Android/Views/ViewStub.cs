// Stand-in for android.view.ViewStub: a placeholder that Inflate replaces with its layout.
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public sealed class ViewStub : View
    {
        View inflated;

        public ViewStub(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Visibility = ViewStates.Gone;
        }

        public int LayoutResource { get; set; }

        public View Inflate()
        {
            var parent = ParentGroup ?? throw new Java.Lang.Exception("ViewStub must have a non-null ViewGroup viewParent");
            int index = IndexIn(parent);
            inflated = LayoutInflater.From(Context).Inflate(LayoutResource, parent, false);
            // The inflated view takes the stub's id here. Android uses android:inflatedId instead.
            if (Id != 0)
            {
                inflated.Id = Id;
            }
            inflated.LayoutParameters = LayoutParameters;
            parent.RemoveView(this);
            parent.AddView(inflated, index);
            return inflated;
        }

        // After Inflate, the stub's visibility is the inflated view's.
        public override ViewStates Visibility
        {
            get { return inflated != null ? inflated.Visibility : base.Visibility; }
            set
            {
                if (inflated != null)
                {
                    inflated.Visibility = value;
                }
                else
                {
                    // Android would inflate the stub here when it becomes visible or invisible.
                    // This only stores the value.
                    base.Visibility = value;
                }
            }
        }

        internal override void ApplyAttributes(AndroidStandIn.LayoutAttributes attrs)
        {
            base.ApplyAttributes(attrs);
            string layout = attrs.Get("layout");
            if (layout != null && layout.StartsWith("@layout/", System.StringComparison.Ordinal))
            {
                LayoutResource = AndroidStandIn.Device.Resources.IdOf("layout", layout.Substring(8));
            }
            if (attrs.Get("visibility") == null)
            {
                base.Visibility = ViewStates.Gone;
            }
        }

        int IndexIn(ViewGroup parent)
        {
            for (int i = 0; i < parent.ChildCount; i++)
            {
                if (parent.GetChildAt(i) == this)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
