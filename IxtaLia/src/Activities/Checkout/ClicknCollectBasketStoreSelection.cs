/*
 * An Android activity that hosts click-and-collect store selection in a single fragment container.
 * On create it sets the subtitle and places a store-selection fragment in the container.
 * openStoreListFragment swaps in a store-list fragment that receives store data as a string
 * argument. Both transactions go on the back stack, so Back returns to the previous fragment.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Widget;
using AndroidX.Fragment.App;
using IxtaLia.Fragments;
using IxtaLia.Helpers;


namespace IxtaLia.Activities.Checkout
{
    /// <summary>
    /// SingleTop keeps a second launch from creating another instance while this one is on top.
    /// </summary>
    [Activity(Label = "ClicknCollectBasketStoreSelection",
       ScreenOrientation = ScreenOrientation.Portrait, LaunchMode =Android.Content.PM.LaunchMode.SingleTop)]
    class ClicknCollectBasketStoreSelection : BaseActivity
    {
        #region Variables
        private TextView txtMainToolbarTitleTextView, textSubTitle;
        private LinearLayout llFragment_container;
        private static Android.App.FragmentManager fragmentManager;
        #endregion
        #region Abstract Implementation
        protected override int layoutResource => Resource.Layout.activity_cnc_basket_store_selection;

        protected override string screenName => "ClicknCollectBasketStoreSelection Screen";
        #endregion
        #region Public Overrides
        /// <summary>
        /// The intent and theme step runs before base.OnCreate; the controls are found after it,
        /// once the layout exists.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            GetIntentDataAndSetTheme();
            base.OnCreate(savedInstanceState);
            FindControls();       
        }

        #endregion
        #region Private Methods

        private void GetIntentDataAndSetTheme()
        {
           
        }

        /// <summary>
        /// Find controls on the page and show the store selection fragment
        /// </summary>
        private void FindControls()
        {
            textSubTitle = FindViewById<TextView>(Resource.Id.txtSubTitle);
            // A null string resource becomes empty text.
            textSubTitle.Text = Common.GetStringResource(this, Resource.String.select_collection_store) ?? "";
            ClicknCollectSelectStoreFragment newCnCSelectStoreFragment = new ClicknCollectSelectStoreFragment();
            // Each fragment is given a reference to this activity.
            newCnCSelectStoreFragment.objActvity = this;
            // The first fragment's transaction is named with LocalClassName when added to the back
            // stack.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.llFragment_container, newCnCSelectStoreFragment).AddToBackStack(LocalClassName).Commit();
        }

        /// <summary>
        /// The store data travels in the fragment's arguments under the key "StoreData". The
        /// replace is added to the back stack unnamed, so Back returns to the selection fragment.
        /// </summary>
        public void openStoreListFragment(string getStoreData)
        {

            ClicknCollectStoreListFragment newCnCSelectStoreFragment = new ClicknCollectStoreListFragment();
            newCnCSelectStoreFragment.objActvity = this;
            try
            {
                Bundle bundle = new Bundle();
                bundle.PutString("StoreData", getStoreData);
                newCnCSelectStoreFragment.Arguments = bundle;
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.llFragment_container, newCnCSelectStoreFragment).AddToBackStack(null).Commit();
            }
            catch (Exception ex)
            {

            }

        }

        #endregion
    }
}
