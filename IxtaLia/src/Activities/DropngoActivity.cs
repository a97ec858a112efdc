/*
 * Hosts a drop-and-go flow in one fragment container, swapping between an option screen, a store
 * search screen and a store details screen while keeping the toolbar title in step. OnCreate picks
 * a theme from the shared checkout order type, then shows the option fragment. Each fragment gets
 * this activity through objActvity, and the public methods here replace the current fragment and
 * set the title. mainToolbarTitleTextView is static, so it holds whichever instance last ran
 * FindControls.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using RalriLin.Entities;
using Android.Content.PM;

namespace IxtaLia.Activities
{
    /// <summary>
    /// SingleTop means a launch while this activity is already on top of the task reuses it instead
    /// of creating another.
    /// </summary>
    [Activity(Label = "DropngoActivity", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class DropngoActivity : BaseActivity
    {
        static TextView mainToolbarTitleTextView;
        LinearLayout llFragment_container;
        static Android.App.FragmentManager fragmentManager;
        TextView txtInstruction;

        protected override int layoutResource => Resource.Layout.activity_dropngo;

        protected override string screenName => "DropngoActivity Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // SetTheme affects only views created after it, so the theme is chosen before
            // base.OnCreate, while FindControls and SetupActivity come after it because they look
            // up views in the activity's content.
            GetIntentDataAndSetTheme();
            base.OnCreate(savedInstanceState);
            FindControls();
            InitVariables();
            SetupActivity();
        }

        private void GetIntentDataAndSetTheme()
        {
            // Only Collect orders switch to the collect theme; every other order type keeps the
            // default theme.
            if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.Collect)
            {
                SetTheme(Resource.Style.Theme_Dropngo_Collect);
            }
        }

        private void FindControls()
        {
            mainToolbarTitleTextView = FindViewById<TextView>(Resource.Id.main_toolbar_title);

            DropngoOptionFragment ddi = new DropngoOptionFragment();
             ddi.objActvity = this;

            // The first screen is also pushed on the back stack under LocalClassName.
            SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.fragment_container, ddi)
                .AddToBackStack(LocalClassName)
                .Commit();
        }

        private void InitVariables()
        {

        }

        private void SetupActivity()
        {
            mainToolbarTitleTextView.Text = Common.GetStringResource(this, Resource.String.select_delivery_option);
        }


        protected override void OnResume()
        {
            base.OnResume();
        }

        public void setToolBarTitle(int getId)
        {
            // Values 0 and 2 both show the delivery-option title, 1 shows the find-store title,
            // and any other value leaves the title as it was.
            if(getId == 0)
            {
                mainToolbarTitleTextView.Text = Common.GetStringResource(this, Resource.String.select_delivery_option);
            }
            else if (getId == 1)
            {
                mainToolbarTitleTextView.Text = Common.GetStringResource(this, Resource.String.dropngo_find_store_title);
            }
            else if(getId == 2)
            {
                mainToolbarTitleTextView.Text = Common.GetStringResource(this, Resource.String.select_delivery_option);
            }
        }
        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void openFragment()
        {
            DropngoSelectStoreFragment ddi = new DropngoSelectStoreFragment();
            ddi.objActvity = this;
            // An exception in the transaction is caught and ignored, and the title is then left
            // unchanged.
            try
            {
                SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.fragment_container, ddi)
                .AddToBackStack(LocalClassName)
                .Commit();
                mainToolbarTitleTextView.Text = Common.GetStringResource(this, Resource.String.dropngo_find_store_title);
                // InvalidateOptionsMenu makes the options menu be rebuilt for the new screen.
                InvalidateOptionsMenu();
            }
            catch (Exception)
            {
            }
        }
        public void openStoreDetailFragment(string getStoreData)
        {
            DropngoStoreDetailsFragment ddi = new DropngoStoreDetailsFragment();
            ddi.objActvity = this;
            try
            {
                var bundle = new Bundle();
                // The store data string reaches the details fragment through its arguments under
                // the key "StoreData".
                bundle.PutString("StoreData", getStoreData);

                ddi.Arguments = bundle;

                // Unlike the other transactions, this back stack entry has no name, and the title
                // goes back to the delivery-option text.
                SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.fragment_container, ddi)
                 .AddToBackStack(null)
                .Commit();
                mainToolbarTitleTextView.Text = Common.GetStringResource(this, Resource.String.select_delivery_option);
                InvalidateOptionsMenu();
            }
            catch (Exception)
            {
            }
        }
    }
}
