// Stand-in for androidx.appcompat: AppCompatActivity with its support action bar (a Toolbar of the
// layout), the drawer toggle, and the AppCompat widgets the app names (Toolbar, SwitchCompat,
// SearchView). The toolbar's navigation button (home/up, or the drawer's hamburger) is what the
// host's Phone.Menu("home") presses.
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
        }
    }

    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            Toolbar = toolbar;
        }

        internal AndroidX.AppCompat.Widget.Toolbar Toolbar { get; }

        // Whether the toolbar shows its up/home button.
        internal bool HomeAsUp { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            HomeAsUp = showHomeAsUp;
        }

        public void SetHomeButtonEnabled(bool enabled)
        {
        }

        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
        }
    }

    // Opens and closes the drawer from the toolbar's navigation button (and from the home item).
    public class ActionBarDrawerToggle : Java.Lang.Object
    {
        readonly AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;

        public ActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            this.drawerLayout = drawerLayout;
            if (toolbar != null)
            {
                toolbar.NavigationHandler = Toggle;
            }
        }

        public void SyncState()
        {
        }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item != null && item.ItemId == Android.Resource.Id.Home)
            {
                Toggle();
                return true;
            }
            return false;
        }

        void Toggle()
        {
            var drawer = drawerLayout.Drawer;
            if (drawer == null)
            {
                return;
            }
            if (drawerLayout.IsDrawerOpen(drawer))
            {
                drawerLayout.CloseDrawer(drawer);
            }
            else
            {
                drawerLayout.OpenDrawer(drawer);
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        // What the navigation button does (a drawer toggle sets it); null: the activity's home item.
        internal Action NavigationHandler { get; set; }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class SearchView : LinearLayout
    {
        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
