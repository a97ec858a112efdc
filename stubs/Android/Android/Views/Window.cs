// Stand-in for android.view.Window, WindowManager and Display: the window of an activity or a
// dialog, holding its content view and the focused view; the phone's one display (1080x1920 px).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    [Flags]
    public enum SoftInput
    {
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        AdjustResize = 16,
        AdjustPan = 32
    }

    [Flags]
    public enum WindowManagerFlags
    {
        DrawsSystemBarBackgrounds = int.MinValue
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    public sealed class Window : Java.Lang.Object, IBinder
    {
        internal Window()
        {
        }

        // The view set by SetContentView (null before).
        internal View Content { get; private set; }

        internal View Focused { get; private set; }

        internal void SetContent(View view)
        {
            if (Content != null)
            {
                Content.RootOf = null;
            }
            Content = view;
            if (view != null)
            {
                view.RootOf = this;
            }
        }

        internal void SetFocus(View view)
        {
            var old = Focused;
            if (old == view)
            {
                return;
            }
            Focused = view;
            old?.NotifyFocus(false);
            view?.NotifyFocus(true);
        }

        /// <summary>
        /// This and the window settings below have empty bodies here, so soft input mode,
        /// background, size, flags and status bar color change nothing. Android applies them to the
        /// window.
        /// </summary>
        public void SetSoftInputMode(SoftInput mode)
        {
        }

        public void SetBackgroundDrawable(Drawable drawable)
        {
        }

        public void SetLayout(int width, int height)
        {
        }

        public void AddFlags(WindowManagerFlags flags)
        {
        }

        public void SetStatusBarColor(Color color)
        {
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        internal static readonly WindowManager Instance = new WindowManager();

        public Display DefaultDisplay { get; } = new Display();
    }

    public sealed class Display : Java.Lang.Object
    {
        internal Display()
        {
        }

        public void GetSize(Point outSize)
        {
            // This always reports the fixed phone size, whatever the device or orientation.
            outSize.X = DisplayMetrics.PhoneWidth;
            outSize.Y = DisplayMetrics.PhoneHeight;
        }

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.CopyFrom(DisplayMetrics.Phone());
        }
    }

    public class WindowManagerBadTokenException : Java.Lang.RuntimeException
    {
        public WindowManagerBadTokenException(string message) : base(message)
        {
        }
    }
}
