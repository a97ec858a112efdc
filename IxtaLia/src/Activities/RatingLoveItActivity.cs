/*
 * Fills a two-button rating prompt from string resources. One button records the rating flag and
 * opens the app's store listing, and the other only closes the screen. Both click handlers are
 * attached in OnResume and detached in OnPause, so they respond only while the screen is in the
 * foreground.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using IxtaLia.Helpers;

namespace IxtaLia.Activities
{
    /// <summary>
    /// Opened when the rate-us popup is answered with "love it": it asks for a store rating. Going
    /// to the store sets "isAlreadyRated", which stops BaseActivity.ShowRateUsPopup for good.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RatingLoveItActivity : BaseActivity
    {
        Button rateNowBtn;
        Button notNowBtn;

        protected override int layoutResource => Resource.Layout.rating_screen;
        protected override string screenName => "Rating Love It Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindViewById<TextView>(Resource.Id.ratingMessageTextView).Text = GetResource(Resource.String.rating_love_it_message);
            rateNowBtn = FindViewById<Button>(Resource.Id.ratingActionBtn);
            notNowBtn = FindViewById<Button>(Resource.Id.ratingLaterBtn);
            rateNowBtn.Text = GetResource(Resource.String.rating_rate_now);
            notNowBtn.Text = GetResource(Resource.String.rating_not_now);
        }

        /// <summary>
        /// Pairing this with the removal in OnPause keeps each button with a single handler across
        /// pause and resume cycles.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            rateNowBtn.Click += OnRateNowClick;
            notNowBtn.Click += OnNotNowClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            rateNowBtn.Click -= OnRateNowClick;
            notNowBtn.Click -= OnNotNowClick;
        }

        void OnRateNowClick(object sender, EventArgs e)
        {
            // The flag is saved before either intent is started, so it stays set even when opening
            // the store fails.
            PreferenceHelper.With(this).PutBoolean("isAlreadyRated", true);
            // The store app is tried first, the store's web page when it is missing.
            try
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + PackageName)));
            }
            catch (Exception)
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + PackageName)));
            }
            // The prompt closes after the store is launched, so going back from the store returns
            // to the screen beneath it.
            Finish();
        }

        void OnNotNowClick(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
