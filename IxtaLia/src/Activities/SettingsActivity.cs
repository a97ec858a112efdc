/*
 * Settings screen with a region row, a notification row and the app version. Tapping the region
 * row opens SelectCountryActivity, while the notification row only shows a not-available toast.
 * The version comes from the installed package info. OnResume resets the title and picks the
 * region row's end icon from the stored "CountryCode" entry, so the icon matches the stored code
 * every time the screen returns.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.Core.Content;
using IxtaLia.Helpers;
using GarvaNo;

namespace IxtaLia.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class SettingsActivity : BaseActivity
    {
        TextView txtvwSelectCountry;
        TextView txtvwNotification;
        TextView txtvwVersion;

        protected override int layoutResource => Resource.Layout.activity_settings;

        protected override string screenName => "Settings Screen";

        /// <summary>
        /// Click handlers are attached once here. OnResume only refreshes the title and the icon.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            txtvwSelectCountry = FindViewById<TextView>(Resource.Id.txtvwSelectCountry);
            txtvwNotification = FindViewById<TextView>(Resource.Id.txtvwNotification);
            txtvwVersion = FindViewById<TextView>(Resource.Id.txtvwVersion);
           
            txtvwSelectCountry.Click += SelectCountry;
            txtvwNotification.Click += ShowToast;

            // The installed package's VersionName is shown as it is.
            var versionNumber = ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionName;
            txtvwVersion.SetText(versionNumber, TextView.BufferType.Normal);
        }

        /// <summary>
        /// Opens the region picker. No result is read back; the icon refresh in OnResume reflects
        /// whatever code is stored then.
        /// </summary>
        public void SelectCountry(object sender, EventArgs e)
        {
            StartActivity(typeof(SelectCountryActivity));
        }

        public void ShowToast(object sender, EventArgs e)
        {
            Common.ShowToast(this, Common.GetStringResource(this, Resource.String.feature_not_available), ToastLength.Short!);
        }


        protected override void OnResume()
        {
            base.OnResume();

            var txtvwTitle = FindViewById<TextView>(Resource.Id.txtTitle);
            txtvwTitle.SetText(Common.GetStringResource(this, Resource.String.settings_title), TextView.BufferType.Normal);


            // Expects a stored "CountryCode" entry. Each known code sets its own drawable as the
            // end compound drawable, and unmatched codes, including "GB", get the UK icon.
            switch (App.Database.GetJalteNorMetaData("CountryCode").Value)
            {
                // "UK" is the code that SelectCountryActivity saves when the UK is selected.
                case"UK":
                    txtvwSelectCountry.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(ApplicationContext, Resource.Drawable.ic_countrycode_UK), null);
                    break;
                case"ES":
                    txtvwSelectCountry.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(ApplicationContext, Resource.Drawable.ic_countrycode_ES), null);
                    break;
                case"IC":
                    txtvwSelectCountry.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(ApplicationContext, Resource.Drawable.ic_countrycode_IC), null);
                    break;
                case"IE":
                    txtvwSelectCountry.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(ApplicationContext, Resource.Drawable.ic_countrycode_IE), null);
                    break;
                case"IN":
                    txtvwSelectCountry.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(ApplicationContext, Resource.Drawable.ic_countrycode_IN), null);
                    break;
                case"PT":
                    txtvwSelectCountry.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(ApplicationContext, Resource.Drawable.ic_countrycode_PT), null);
                    break;
                case"NL":
                    txtvwSelectCountry.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(ApplicationContext, Resource.Drawable.ic_countrycode_NL), null);
                    break;
                case"AU":
                    txtvwSelectCountry.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(ApplicationContext, Resource.Drawable.ic_countrycode_AU), null);
                    break;
                case"PL":
                    txtvwSelectCountry.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(ApplicationContext, Resource.Drawable.ic_countrycode_PL), null);
                    break;
                case "MX":
                    txtvwSelectCountry.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(ApplicationContext, Resource.Drawable.ic_countrycode_MX), null);
                    break;
                case "IT":
                    txtvwSelectCountry.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(ApplicationContext, Resource.Drawable.ic_countrycode_IT), null);
                    break;
                default:
                    txtvwSelectCountry.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(ApplicationContext, Resource.Drawable.ic_countrycode_UK), null);
                    break;
            }

        }

    }
}
