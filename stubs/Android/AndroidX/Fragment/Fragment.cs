// Stand-in for androidx.fragment.app.Fragment and FragmentActivity: a part of a screen with its own
// lifecycle, whose view its FragmentManager puts into a container view of the activity.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidStandIn;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        FragmentManager supportFragmentManager;

        public FragmentManager SupportFragmentManager
        {
            get { return supportFragmentManager ?? (supportFragmentManager = new FragmentManager(this)); }
        }

        // The stand-in phone's lifecycle calls reach the activity's fragments.
        internal FragmentManager FragmentsOrNull
        {
            get { return supportFragmentManager; }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        internal enum State { Initial, Created, ViewCreated, Started, Resumed }

        internal State LifeState { get; set; }

        public FragmentActivity Activity { get; internal set; }

        public Context Context
        {
            get { return Activity; }
        }

        public Resources Resources
        {
            // With no activity attached this throws NullReferenceException. AndroidX throws
            // IllegalStateException from requireContext instead.
            get { return Activity.Resources; }
        }

        public Bundle Arguments { get; set; }

        internal View View { get; set; }

        // The id of the container view the fragment's view is in.
        public int Id { get; internal set; }

        internal string Tag { get; set; }

        public FragmentManager FragmentManager { get; internal set; }

        public bool IsAdded { get; internal set; }

        public virtual bool UserVisibleHint { get; set; } = true;

        public void StartActivity(Intent intent)
        {
            Activity.StartActivity(intent);
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Device.RequestPermissions(Activity, permissions, requestCode, this);
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
