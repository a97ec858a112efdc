/*
 * Shows the support help menu and opens the selling, buying or store help screen for whichever of
 * its three entries is tapped.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using IxtaLia.Helpers;
using System;

namespace IxtaLia.Activities
{
    /// <summary>
    /// Support help activity
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class SupportHelpActivity : BaseActivity
    {
        #region Members
        TextView txtSubTitleTextView;
        #endregion

        #region Overrides

        //Define layout for this activity
        protected override int layoutResource => Resource.Layout.activity_support_help;

        //Define screen name
        protected override string screenName => "Support Help Screen";

        /// <summary>
        /// Method which call at activity create
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //Bind UI element here
            txtSubTitleTextView = FindViewById<TextView>(Resource.Id.txtSubTitle);
            // Both the screen subtitle and the three entries come from the activity's layout and
            // string resources, so none of them depends on the country code.
            txtSubTitleTextView.Text = Common.GetStringResource(this, Resource.String.lblSupportHelp);

            TextView txtSelling = FindViewById<TextView>(Resource.Id.txtSelling);
            // Handlers are attached once in OnCreate. With the SingleTop launch mode, a relaunch
            // while this screen is on top reuses the instance, so no second set of handlers is
            // added.
            txtSelling.Click += (sender, e) =>
            {
                Intent intent = new Intent(Application.Context, typeof(SupportHelpSellingActivity));
                StartActivity(intent);
            };

            TextView txtBuying = FindViewById<TextView>(Resource.Id.txtBuying);
            txtBuying.Click += (e, ev) =>
            {
                Intent intent = new Intent(Application.Context, typeof(SupportHelpBuyingActivity));
                StartActivity(intent);
            };

            TextView txtStoresRegards = FindViewById<TextView>(Resource.Id.txtStoresRegards);
            txtStoresRegards.Click += (sender, evnt) =>
            {
                Intent intent = new Intent(Application.Context, typeof(SupportHelpRegardsStoresActivity));
                StartActivity(intent);
            };
        }
        #endregion

    }
}
