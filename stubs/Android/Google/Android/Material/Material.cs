// Stand-in for Google's Material components the app uses: Snackbar (a message bar at the bottom of
// the screen, with an action), TabLayout (tabs over a ViewPager) and TextInputLayout.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Google.Android.Material.Snackbar
{
    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        internal const int LengthShort = -1;
        public const int LengthLong = 0;
    }

    // Shown, it stays on the screen of its view's activity until dismissed, its action is tapped,
    // or its time (1.5 s short, 2.75 s long, or the milliseconds given) is up.
    public class Snackbar : BaseTransientBottomBar
    {
        readonly LinearLayout view;
        readonly TextView text;
        readonly Button action;
        readonly int duration;
        Window window;

        Snackbar(View anchor, string message, int duration)
        {
            if (anchor == null)
            {
                throw new NullReferenceException("Snackbar.Make: the view is null");
            }
            if (anchor.AttachedWindow == null)
            {
                throw new ArgumentException("No suitable parent found from the given view. Please provide a valid view.");
            }
            Owner = anchor.AttachedWindow;
            this.duration = duration;
            var context = anchor.Context;
            view = new LinearLayout(context) { LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) };
            text = new TextView(context) { Id = Device.Resources.IdOf("id", "snackbar_text"), Text = message };
            action = new Button(context) { Id = Device.Resources.IdOf("id", "snackbar_action"), Visibility = ViewStates.Gone };
            view.AddView(text);
            view.AddView(action);
        }

        // The window of the screen the snackbar shows on.
        internal Window Owner { get; }

        public View View
        {
            get { return view; }
        }

        internal string Text
        {
            get { return text.Text; }
        }

        internal Button ActionView
        {
            get { return action.Visibility == ViewStates.Visible ? action : null; }
        }

        internal bool IsShown
        {
            get { return window != null; }
        }

        public static Snackbar Make(View view, string text, int duration)
        {
            return new Snackbar(view, text, duration);
        }

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            action.Text = text;
            action.Visibility = ViewStates.Visible;
            action.Click += (sender, e) =>
            {
                clickHandler?.Invoke((View)sender);
                Dismiss();
            };
            return this;
        }

        /// <summary>
        /// The color is ignored here; Material sets it as the action button's text color.
        /// </summary>
        public Snackbar SetActionTextColor(int color)
        {
            return this;
        }

        // Shown on the UI thread (from another thread it is posted there, as Android's snackbar
        // manager does).
        public void Show()
        {
            if (!UiLooper.Instance.IsCurrentThread)
            {
                UiLooper.Instance.Post(Show, 0, null);
                return;
            }
            window = new Window();
            window.SetContent(view);
            Device.ShowSnackbar(this);
            if (duration != LengthIndefinite)
            {
                UiLooper.Instance.Post(Dismiss, duration == LengthShort ? 1500 : duration == LengthLong ? 2750 : duration, this);
            }
        }

        internal void Dismiss()
        {
            UiLooper.Instance.RemoveAll(this);
            window?.SetContent(null);
            window = null;
            Device.HideSnackbar(this);
        }
    }
}

namespace Google.Android.Material.Tabs
{
    // Tabs in a strip (the layout's first child, a LinearLayout of one view per tab, as the app
    // reaches into it); set up with a ViewPager, the tabs are its pages and follow its current page.
    public class TabLayout : HorizontalScrollView
    {
        public const int GravityFill = 0;
        public const int ModeFixed = 1;

        public class Tab : Java.Lang.Object
        {
            internal Tab(TabLayout parent, int position)
            {
                Parent = parent;
                Position = position;
                View = new LinearLayout(parent.Context);
                Label = new TextView(parent.Context);
                View.AddView(Label);
                View.Click += (sender, e) => Select();
            }

            internal TabLayout Parent { get; }

            internal LinearLayout View { get; }

            internal TextView Label { get; }

            internal int Position { get; }

            internal string Text
            {
                get { return Label.Text; }
            }

            internal bool IsSelected
            {
                get { return Parent.selected == this; }
            }

            public Tab SetText(string text)
            {
                Label.Text = text;
                return this;
            }

            public void Select()
            {
                Parent.SelectTab(this);
            }
        }

        sealed class PagerListener : Java.Lang.Object, AndroidX.ViewPager.Widget.ViewPager.IOnPageChangeListener
        {
            readonly TabLayout tabs;

            public PagerListener(TabLayout tabs)
            {
                this.tabs = tabs;
            }

            public void OnPageScrollStateChanged(int state)
            {
            }

            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
            }

            public void OnPageSelected(int position)
            {
                var tab = tabs.GetTabAt(position);
                if (tab != null && tabs.selected != tab)
                {
                    tabs.SelectTab(tab);
                }
            }
        }

        readonly List<Tab> tabs = new List<Tab>();
        readonly LinearLayout strip;
        Tab selected;
        AndroidX.ViewPager.Widget.ViewPager pager;

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            strip = new LinearLayout(context);
            AddView(strip);
        }

        public int TabCount
        {
            get { return tabs.Count; }
        }

        /// <summary>
        /// TabGravity and TabMode are stored but change nothing here; Material uses them to size
        /// and place the tabs.
        /// </summary>
        public int TabGravity { get; set; }

        public int TabMode { get; set; }

        public Tab GetTabAt(int index)
        {
            return index >= 0 && index < tabs.Count ? tabs[index] : null;
        }

        /// <summary>
        /// Ignored here; Material colors the tab labels with these, by selected state.
        /// </summary>
        public void SetTabTextColors(int normalColor, int selectedColor)
        {
        }

        // The pager's pages become the tabs (titled by the adapter), now and whenever it changes.
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager)
        {
            pager = viewPager;
            viewPager.AddOnPageChangeListener(new PagerListener(this));
            viewPager.AdapterChanged += SyncWithPager;
            SyncWithPager();
        }

        internal void SyncWithPager()
        {
            strip.RemoveAllViews();
            tabs.Clear();
            selected = null;
            for (int i = 0; i < pager.PageCount; i++)
            {
                var tab = new Tab(this, i);
                tab.SetText(pager.PageTitle(i));
                tabs.Add(tab);
                strip.AddView(tab.View);
            }
            selected = GetTabAt(pager.CurrentItem);
        }

        void SelectTab(Tab tab)
        {
            if (selected == tab)
            {
                return;
            }
            selected = tab;
            if (pager != null && pager.CurrentItem != tab.Position)
            {
                pager.SetCurrentItem(tab.Position, true);
            }
        }

        internal IReadOnlyList<Tab> Tabs
        {
            get { return tabs; }
        }
    }
}

namespace Google.Android.Material.TextField
{
    /// <summary>
    /// Only a LinearLayout here; Material's class also shows its EditText's hint as a floating
    /// label, and shows error text.
    /// </summary>
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
