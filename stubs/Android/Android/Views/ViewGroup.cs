// Stand-in for android.view.ViewGroup and its LayoutParams: a view that holds child views, in the
// order the layout XML or the code adds them.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using AndroidStandIn;

namespace Android.Views
{
    public abstract partial class ViewGroup : View, IViewParent
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }

        readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// This has no effect here. Android records the request and passes it up to the parent, so
        /// ancestors also stop intercepting touches.
        /// </summary>
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
        }

        public int ChildCount
        {
            get { return children.Count; }
        }

        internal IReadOnlyList<View> Children
        {
            get { return children; }
        }

        // The children a person sees: all of them, unless the widget shows only some (a pager's
        // current page, a closed drawer).
        internal virtual IEnumerable<View> ShownChildren
        {
            get { return children; }
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public void AddView(View child)
        {
            AddView(child, -1);
        }

        internal virtual void AddView(View child, int index)
        {
            CheckThread();
            if (child.ParentGroup != null)
            {
                // Android throws IllegalStateException with this message. Here it is a plain
                // Java.Lang.Exception.
                throw new Java.Lang.Exception("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.ParentGroup = this;
            if (child.LayoutParameters == null)
            {
                child.LayoutParameters = GenerateDefaultLayoutParams();
            }
            // An index past the end appends here, where Android throws IndexOutOfBoundsException.
            // A negative index appends in both.
            if (index < 0 || index > children.Count)
            {
                children.Add(child);
            }
            else
            {
                children.Insert(index, child);
            }
        }

        public void AddView(View child, LayoutParams lp)
        {
            child.LayoutParameters = lp;
            AddView(child, -1);
        }

        internal virtual LayoutParams GenerateDefaultLayoutParams()
        {
            // Android's ViewGroup gives a plain LayoutParams here, without margins.
            return new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        // The layout params a child element of this group gets from its layout_ attributes.
        internal virtual LayoutParams GenerateLayoutParams(LayoutAttributes attrs)
        {
            return attrs.LayoutParams(new MarginLayoutParams(0, 0));
        }

        internal void RemoveView(View view)
        {
            CheckThread();
            if (children.Remove(view))
            {
                Detach(view);
            }
        }

        public void RemoveAllViews()
        {
            CheckThread();
            foreach (var child in children.ToArray())
            {
                Detach(child);
            }
            children.Clear();
        }

        void Detach(View child)
        {
            if (child.IsFocused)
            {
                child.ClearFocus();
            }
            child.ParentGroup = null;
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
