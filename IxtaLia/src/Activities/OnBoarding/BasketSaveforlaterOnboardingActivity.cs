/*
 * Shows one save-for-later tip with a "got it" button. Tapping it stores
 * "isSaveforlaterBasketOnBoardingCompleted" as true and closes the screen. Leaving any other way,
 * such as with Back, stores nothing.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using IxtaLia.Helpers;

namespace IxtaLia.Activities.OnBoarding
{
    /// <summary>
    /// The save-for-later tip BasketActivity shows once; "got it" stores the flag it checks.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class BasketSaveforlaterOnboardingActivity : BaseActivity
    {
        Button gotItBtn;

        protected override int layoutResource => Resource.Layout.onboarding_screen;
        protected override string screenName => "Basket Save For Later On Boarding Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindViewById<TextView>(Resource.Id.onBoardingTextView).Text = GetResource(Resource.String.onboarding_basket_save_for_later);
            gotItBtn = FindViewById<Button>(Resource.Id.onBoardingNextBtn);
            gotItBtn.Text = GetResource(Resource.String.onboarding_got_it);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Attached on resume and removed on pause, so only one handler is live at a time.
            gotItBtn.Click += OnGotItClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            gotItBtn.Click -= OnGotItClick;
        }

        void OnGotItClick(object sender, EventArgs e)
        {
            // This key has to be the one BasketActivity checks, or the tip will appear again.
            PreferenceHelper.With(this).PutBoolean("isSaveforlaterBasketOnBoardingCompleted", true);
            Finish();
        }
    }
}
