/*
 * Builds a list of tip string resources when created and shows them one at a time. The button
 * reads "next" until the last page, where it reads "got it". When "isForMembershipCard" is set the
 * list holds only the membership card tip. Otherwise it starts with the home tip and adds the
 * basket and save-for-later tips only when those app settings are on. Tapping the button on the
 * last page writes one completion flag per tip shown and closes the screen, and the static fields
 * mark a live instance from OnCreate until OnDestroy.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using IxtaLia.Helpers;

namespace IxtaLia.Activities.OnBoarding
{
    /// <summary>
    /// The tips shown over the home screen on first use, one page at a time, or the membership
    /// card tip when the drawer opens ("isForMembershipCard"). Finishing the last page stores the
    /// completion flags that BaseActivity checks before opening it again.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class OnBoardingActivity : BaseActivity
    {
        /// <summary>
        /// Common.isForceUpdateRequired closes the open instance through these before it shows
        /// the update dialog.
        /// </summary>
        public static bool isRunning;
        /// <summary>
        /// Set to this in OnCreate and back to null in OnDestroy, so it is non-null only while an
        /// instance exists.
        /// </summary>
        public static OnBoardingActivity onBoardingActivity;

        TextView onBoardingTextView;
        Button nextBtn;
        /// <summary>
        /// String resource ids in display order; never empty, since both branches add at least one.
        /// </summary>
        List<int> pages;
        /// <summary>
        /// Index into pages of the tip on screen.
        /// </summary>
        int page;
        bool isForMembershipCard;

        protected override int layoutResource => Resource.Layout.onboarding_screen;
        protected override string screenName => "On Boarding Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            onBoardingActivity = this;
            isRunning = true;

            onBoardingTextView = FindViewById<TextView>(Resource.Id.onBoardingTextView);
            nextBtn = FindViewById<Button>(Resource.Id.onBoardingNextBtn);

            isForMembershipCard = Intent.GetBooleanExtra("isForMembershipCard", false);
            pages = new List<int>();
            if (isForMembershipCard)
            {
                pages.Add(Resource.String.onboarding_membership_card);
            }
            else
            {
                pages.Add(Resource.String.onboarding_home);
                if (IxtaLialication.Current.AppSettings.IsEcomEnabled)
                    pages.Add(Resource.String.onboarding_basket);
                if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                    pages.Add(Resource.String.onboarding_save_for_later);
            }
            // With only one page this shows "got it" straight away.
            ShowPage(0);
        }

        protected override void OnResume()
        {
            base.OnResume();
            nextBtn.Click += OnNextClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            nextBtn.Click -= OnNextClick;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            isRunning = false;
            onBoardingActivity = null;
        }

        void ShowPage(int pageIndex)
        {
            page = pageIndex;
            onBoardingTextView.Text = GetResource(pages[page]);
            // E.g. with only e-commerce enabled, pages is [home, basket]: page 0 shows "next" and
            // page 1 shows "got it".
            nextBtn.Text = GetResource(page == pages.Count - 1 ? Resource.String.onboarding_got_it : Resource.String.onboarding_next);
        }

        void OnNextClick(object sender, EventArgs e)
        {
            // Not on the last page yet, so it moves on and stores nothing.
            if (page < pages.Count - 1)
            {
                ShowPage(page + 1);
                return;
            }

            var preferences = PreferenceHelper.With(this);
            if (isForMembershipCard)
            {
                preferences.PutBoolean("isMembershipCardOnBoardingCompleted", true);
            }
            else
            {
                preferences.PutBoolean("isHomeScreenOnBoardingCompleted", true);
                // The same settings that chose the pages choose the flags, so each flag is set
                // only for a tip that was in the list.
                if (IxtaLialication.Current.AppSettings.IsEcomEnabled)
                    preferences.PutBoolean("isHomeScreenBasketOnBoardingCompleted", true);
                if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                    preferences.PutBoolean("isHomeScreenSaveForLaterOnBoardingCompleted", true);
            }
            Finish();
        }
    }
}
