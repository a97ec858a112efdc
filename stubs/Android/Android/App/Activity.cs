// Stand-in for android.app.Activity (and android.view.ContextThemeWrapper): a screen of the app.
// The stand-in phone (AndroidStandIn.Device) creates it from an Intent and drives its lifecycle;
// its content view is built from the layout XML and its options menu from the menu XML.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    // The platform action bar; the app only names its layout params (through `using static`).
    public abstract class ActionBar : Java.Lang.Object
    {
        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class Activity : ContextThemeWrapper
    {
        internal enum State { New, Created, Started, Resumed, Paused, Stopped, Destroyed }

        Window window;
        FragmentManager fragmentManager;

        internal State LifeState { get; set; }
        // Who started this activity for a result, and with which request code.
        internal Activity ResultTo { get; set; }
        internal int RequestCode { get; set; } = -1;
        internal Result ResultCode { get; set; } = Result.Canceled;
        internal Intent ResultData { get; set; }
        internal IMenu OptionsMenu { get; set; }
        // Finished once another activity covers it ([Activity(NoHistory)], ActivityFlags.NoHistory).
        internal bool NoHistory { get; set; }

        public Intent Intent { get; set; }

        public bool IsFinishing { get; internal set; }

        public Window Window
        {
            get { return window ?? (window = new Window()); }
        }

        public IWindowManager WindowManager
        {
            get { return Views.WindowManager.Instance; }
        }

        public LayoutInflater LayoutInflater
        {
            get { return LayoutInflater.From(this); }
        }

        public MenuInflater MenuInflater
        {
            get { return new MenuInflater(this); }
        }

        public FragmentManager FragmentManager
        {
            get { return fragmentManager ?? (fragmentManager = new FragmentManager(this)); }
        }

        // The class name relative to the package, as Android gives it.
        public string LocalClassName
        {
            get { return GetType().FullName; }
        }

        public View CurrentFocus
        {
            get { return Window.Focused; }
        }

        public virtual void SetContentView(int layoutResID)
        {
            Window.SetContent(LayoutInflater.Inflate(layoutResID, null));
        }

        public View FindViewById(int id)
        {
            return Window.Content?.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        /// <summary>
        /// This stub always returns true and ignores featureId; on Android the call fails once
        /// content has been set, and the result says whether the feature is supported.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            return true;
        }

        public void RunOnUiThread(Action action)
        {
            if (UiLooper.Instance.IsCurrentThread)
            {
                action();
            }
            else
            {
                UiLooper.Instance.Post(action, 0, null);
            }
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.StartActivity(this, intent, this, requestCode);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            Device.Finish(this);
        }

        public void InvalidateOptionsMenu()
        {
            Device.InvalidateOptionsMenu(this);
        }

        // The phone asks the user and the user allows: the answer comes back on the UI thread.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Device.RequestPermissions(this, permissions, requestCode);
        }

        /// <summary>
        /// The lifecycle callbacks here are empty, and there is no check that an override calls its
        /// base; Android throws SuperNotCalledException when an override of OnCreate, OnStart,
        /// OnResume, OnPause, OnStop or OnDestroy skips its base call.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        // Back: a fragment back stack entry is popped first, else the screen finishes.
        public virtual void OnBackPressed()
        {
            if (!Device.PopFragmentBackStack(this))
            {
                Finish();
            }
        }

        // The stand-in phone's entry points into the protected lifecycle.
        internal void PerformCreate(Bundle state)
        {
            OnCreate(state);
        }

        internal void PerformPostCreate(Bundle state)
        {
            OnPostCreate(state);
        }

        internal void PerformStart()
        {
            OnStart();
        }

        internal void PerformRestart()
        {
            OnRestart();
        }

        internal void PerformResume()
        {
            OnResume();
        }

        internal void PerformPause()
        {
            OnPause();
        }

        internal void PerformStop()
        {
            OnStop();
        }

        internal void PerformDestroy()
        {
            OnDestroy();
        }

        internal void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }
    }
}
