// Stand-in for android.view.View: a widget of the screen with its state (id, visibility, enabled,
// tag, background, layout params, focus) and its listeners. Input from the host (a tap, a touch,
// a key) reaches the view's listeners as on a phone. There is no drawing and no real layout:
// sizes are the nominal ones of the layout params on a 1080x1920 screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views.Animations;
using AndroidStandIn;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum LayerType
    {
        Software = 1,
        Hardware = 2
    }

    public enum TextAlignment
    {
        TextEnd = 3
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        AtMost = int.MinValue
    }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public partial class View : Java.Lang.Object
    {
        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnFocusChangeListener
        {
            void OnFocusChange(View v, bool hasFocus);
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
            {
                return (size & 0x3fffffff) | (int)mode;
            }

            internal static int GetSize(int spec)
            {
                return spec & 0x3fffffff;
            }
        }

        IOnClickListener clickListener;
        IOnTouchListener touchListener;
        ViewTreeObserver treeObserver;
        int measuredWidth, measuredHeight;
        int scrollX, scrollY;

        internal const int NoId = -1;

        public View(Context context)
        {
            Context = context;
            Enabled = true;
            Id = NoId;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public Context Context { get; }

        public virtual int Id { get; set; }

        ViewStates visibility;

        // As on Android, setting the visibility a view already has changes nothing, so it is no
        // touch of the view from another thread.
        public virtual ViewStates Visibility
        {
            get { return visibility; }
            set
            {
                if (value == visibility)
                {
                    return;
                }
                CheckThread();
                visibility = value;
            }
        }

        // A view on a screen may be changed only on the UI thread, as on Android.
        internal void CheckThread()
        {
            if (AttachedWindow != null && UiLooper.Instance != null && !UiLooper.Instance.IsCurrentThread)
            {
                throw new AndroidRuntimeException("Only the original thread that created a view hierarchy can touch its views.");
            }
        }

        public virtual bool Enabled { get; set; }

        public bool Clickable { get; set; }

        public bool Focusable { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Drawable Background { get; set; }

        public float Alpha { get; set; } = 1f;

        public float Elevation { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public bool DrawingCacheEnabled { get; set; }

        public bool HorizontalScrollBarEnabled { get; set; }

        public bool VerticalScrollBarEnabled { get; set; }

        public bool NestedScrollingEnabled { get; set; }

        public IOnFocusChangeListener OnFocusChangeListener { get; set; }

        public IViewParent Parent
        {
            get { return ParentGroup; }
        }

        internal ViewGroup ParentGroup { get; set; }

        // The window (activity or dialog) this view is shown in, through its parents.
        internal Window AttachedWindow
        {
            get
            {
                View view = this;
                while (view.ParentGroup != null)
                {
                    view = view.ParentGroup;
                }
                return view.RootOf;
            }
        }

        internal Window RootOf { get; set; }

        public bool IsShown
        {
            get
            {
                for (View view = this; view != null; view = view.ParentGroup)
                {
                    if (view.Visibility != ViewStates.Visible)
                    {
                        return false;
                    }
                    if (view.ParentGroup == null && view.RootOf == null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public IBinder WindowToken
        {
            get { return AttachedWindow; }
        }

        public ViewTreeObserver ViewTreeObserver
        {
            get { return treeObserver ?? (treeObserver = new ViewTreeObserver()); }
        }

        internal ViewTreeObserver TreeObserverOrNull
        {
            get { return treeObserver; }
        }

        public bool HasOnClickListeners
        {
            get { return clickListener != null || ClickHandlers != null; }
        }

        EventHandler ClickHandlers;

        public event EventHandler Click
        {
            add { ClickHandlers += value; Clickable = true; }
            remove { ClickHandlers -= value; }
        }

        public void SetOnClickListener(IOnClickListener listener)
        {
            clickListener = listener;
            Clickable = true;
        }

        public void SetOnTouchListener(IOnTouchListener listener)
        {
            touchListener = listener;
        }

        internal bool PerformClick()
        {
            bool handled = false;
            if (clickListener != null)
            {
                clickListener.OnClick(this);
                handled = true;
            }
            if (ClickHandlers != null)
            {
                ClickHandlers(this, EventArgs.Empty);
                handled = true;
            }
            return handled;
        }

        // A finger on the view: its touch listener sees DOWN and UP; unless it consumes them, the
        // view takes the tap (a click, or what the widget does with it). A tap the view does not
        // take goes to the view that holds it, as on Android (a list takes its rows' taps as rows).
        internal bool DispatchTap()
        {
            if (touchListener != null && (touchListener.OnTouch(this, new MotionEvent(MotionEventActions.Down)) | touchListener.OnTouch(this, new MotionEvent(MotionEventActions.Up))))
            {
                return true;
            }
            if (Focusable)
            {
                RequestFocus();
            }
            return OnTap() || (ParentGroup != null && !(ParentGroup is Android.Widget.AdapterView) && ParentGroup.DispatchTap());
        }

        internal virtual bool OnTap()
        {
            return PerformClick();
        }

        // A key from the host's keyboard; a plain view does nothing with it.
        internal virtual bool DispatchKey(Keycode code)
        {
            return false;
        }

        public View FindViewById(int id)
        {
            return id == NoId ? null : FindViewTraversal(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        internal bool IsFocused
        {
            get { return AttachedWindow?.Focused == this; }
        }

        public bool RequestFocus()
        {
            var window = AttachedWindow;
            if (window == null || !Enabled || Visibility != ViewStates.Visible)
            {
                return false;
            }
            window.SetFocus(this);
            return true;
        }

        public void ClearFocus()
        {
            var window = AttachedWindow;
            if (window != null && window.Focused == this)
            {
                window.SetFocus(null);
            }
        }

        internal void NotifyFocus(bool hasFocus)
        {
            OnFocusChangeListener?.OnFocusChange(this, hasFocus);
        }

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void SetBackgroundResource(int resid)
        {
            Background = resid == 0 ? null : new Drawable(resid);
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void SetLayerType(LayerType layerType, Paint paint)
        {
        }

        // Nominal geometry: a view is as wide as the screen unless its layout params say a size,
        // and as tall as they say (else 0); it sits at the top left.
        public int Width
        {
            get { return measuredWidth > 0 ? measuredWidth : LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : DisplayMetrics.PhoneWidth; }
        }

        public int Height
        {
            get { return measuredHeight > 0 ? measuredHeight : LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : 0; }
        }

        public int Bottom
        {
            get { return Height; }
        }

        public float GetY()
        {
            return 0;
        }

        public int MeasuredHeight
        {
            get { return measuredHeight; }
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), Height);
        }

        // Nothing is drawn on the stand-in's screen: no one calls it.
        protected virtual void OnDraw(Canvas canvas)
        {
        }

        void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            this.measuredWidth = measuredWidth;
            this.measuredHeight = measuredHeight;
        }

        public int ScrollY
        {
            get { return scrollY; }
        }

        public void ScrollTo(int x, int y)
        {
            scrollX = x;
            scrollY = y;
        }

        public void Invalidate()
        {
        }

        public void RequestLayout()
        {
        }

        public bool CancelPendingInputEvents()
        {
            return true;
        }

        // Nothing moves on the stand-in's screen: the view is at once where the animation ends.
        public void StartAnimation(Animation animation)
        {
        }

        // The layout XML's attributes for this view (the inflater applies them once it is made).
        internal virtual void ApplyAttributes(LayoutAttributes attrs)
        {
            Id = attrs.Id;
            Visibility = attrs.Visibility;
            Enabled = attrs.GetBool("enabled", true);
            Clickable |= attrs.GetBool("clickable", false);
            Focusable |= attrs.GetBool("focusable", false);
            // A view given android:background has one (a colour or a drawable); others keep their
            // own (a button's) or none.
            if (attrs.Get("background") != null)
            {
                Background = new Drawable();
            }
            string onClick = attrs.Get("onClick");
            if (onClick != null)
            {
                Click += (sender, e) => CallOnClick(onClick);
            }
        }

        // android:onClick: a tap calls the method of that Java name ([Export]) of the view's
        // activity with the view, as Android's inflater arranges.
        void CallOnClick(string name)
        {
            var method = Context.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == name)
                ?? throw new InvalidOperationException("Could not find method " + name + "(View) in " + Context.GetType().Name + " for android:onClick");
            method.Invoke(Context, new object[] { this });
        }

        // The screen dump's words for this view's state (text, checked...); none by default.
        internal virtual string DescribeState()
        {
            return null;
        }
    }
}
