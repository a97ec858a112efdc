// Stand-in for androidx.drawerlayout.widget.DrawerLayout: the main content and a drawer (a child
// with layout_gravity start/left/end/right) that opens over it. A closed drawer is off screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        // A child's side: a drawer has one (start, left, end, right).
        internal new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public GravityFlags Gravity { get; set; }
        }

        public class DrawerOpenedEventArgs : EventArgs
        {
            internal DrawerOpenedEventArgs()
            {
            }
        }

        public class DrawerClosedEventArgs : EventArgs
        {
            internal DrawerClosedEventArgs()
            {
            }
        }

        readonly HashSet<View> open = new HashSet<View>();

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;

        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

        internal override ViewGroup.LayoutParams GenerateLayoutParams(LayoutAttributes attrs)
        {
            var lp = attrs.LayoutParams(new LayoutParams(0, 0));
            lp.Gravity = attrs.GetGravity("layout_gravity");
            return lp;
        }

        static bool IsDrawer(View child)
        {
            // Here any gravity other than none makes a drawer, even top or bottom. DrawerLayout
            // takes only a left or right side.
            return child != null && child.LayoutParameters is LayoutParams lp && lp.Gravity != GravityFlags.NoGravity;
        }

        // The (first) drawer of the layout.
        internal View Drawer
        {
            get { return Children.FirstOrDefault(IsDrawer); }
        }

        // As on Android, the view asked about must be one of the layout's drawers.
        static void CheckDrawer(View view)
        {
            if (!IsDrawer(view))
            {
                throw new Java.Lang.IllegalArgumentException("View " + view + " is not a drawer (a child of the DrawerLayout with android:layout_gravity)");
            }
        }

        public bool IsDrawerOpen(View drawer)
        {
            CheckDrawer(drawer);
            return open.Contains(drawer);
        }

        internal void OpenDrawer(View drawerView)
        {
            CheckDrawer(drawerView);
            if (open.Add(drawerView))
            {
                // The event fires at once, with no slide. DrawerLayout raises it only once the
                // drawer has settled open.
                DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs());
            }
        }

        public void CloseDrawer(View drawerView)
        {
            CheckDrawer(drawerView);
            if (open.Remove(drawerView))
            {
                DrawerClosed?.Invoke(this, new DrawerClosedEventArgs());
            }
        }

        internal override IEnumerable<View> ShownChildren
        {
            get { return Children.Where(c => !IsDrawer(c) || open.Contains(c)); }
        }
    }
}
