/*
 * Shows a message with two buttons. "Contact us" opens SupportMainActivity and closes this screen,
 * and "not now" just closes it. Both handlers are attached in OnResume and removed in OnPause, so
 * each is attached once while the screen is in front.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

namespace IxtaLia.Activities
{
    /// <summary>
    /// Opened when the rate-us popup is answered with "not happy": instead of a store rating it
    /// offers the contact form.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RatingNotHappyActivity : BaseActivity
    {
        Button contactUsBtn;
        Button notNowBtn;

        protected override int layoutResource => Resource.Layout.rating_screen;
        protected override string screenName => "Rating Not Happy Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The shared rating_screen layout supplies the views, and this screen fills in its own
            // text from resources.
            FindViewById<TextView>(Resource.Id.ratingMessageTextView).Text = GetResource(Resource.String.rating_not_happy_message);
            contactUsBtn = FindViewById<Button>(Resource.Id.ratingActionBtn);
            notNowBtn = FindViewById<Button>(Resource.Id.ratingLaterBtn);
            contactUsBtn.Text = GetResource(Resource.String.contact_us);
            notNowBtn.Text = GetResource(Resource.String.rating_not_now);
        }

        protected override void OnResume()
        {
            base.OnResume();
            contactUsBtn.Click += OnContactUsClick;
            notNowBtn.Click += OnNotNowClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            contactUsBtn.Click -= OnContactUsClick;
            notNowBtn.Click -= OnNotNowClick;
        }

        void OnContactUsClick(object sender, EventArgs e)
        {
            StartActivity(typeof(SupportMainActivity));
            // Finishing after starting the form means Back from the contact form does not come
            // back here.
            Finish();
        }

        void OnNotNowClick(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
