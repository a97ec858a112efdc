/*
 * A clickable text span that, when tapped, opens a support destination chosen from app settings
 * and the current country code. The support-desk setting takes priority. Otherwise a fixed set of
 * country codes maps to web support pages opened with a view intent, and any other code opens an
 * in-app support activity. Any exception while choosing or launching is caught and ignored, so a
 * tap can do nothing.
 */
using System;
using Android.App;
using Android.Content;
using Android.Text.Style;
using Android.Views;

namespace IxtaLia.Fragments
{
    class ContactUsClickableSpan : ClickableSpan
    {
        /// <summary>
        /// Holds the activity that launches the chosen intent in OnClick.
        /// </summary>
        private Activity activityInstance;

        public ContactUsClickableSpan(Activity activityInstance)
        {
            this.activityInstance = activityInstance;
        }

        public override void OnClick(View widget)
        {
            try
            {
                Intent intent;
                // When this flag is set, the country code is never read.
                if(IxtaLialication.Current.AppSettings.isFreshDeskSupportEnabled)
                {
                    intent = new Intent(Android.App.Application.Context,
                                    typeof(IxtaLia.Activities.Content.SupportFreshDeskActivity));
                }
                else if (IxtaLialication.Current.CountryCode.Equals("IC"))
                {
                    // Equals is exact and case-sensitive, so "es" in lowercase falls through to
                    // the final else. A null CountryCode throws here, which the catch below
                    // absorbs.
                    Android.Net.Uri uri = Android.Net.Uri.Parse("https://ic.shopsite.example/soporte");
                    intent = new Intent(Intent.ActionView, uri);
                }
                else if (IxtaLialication.Current.CountryCode.Equals("ES"))
                {
                    Android.Net.Uri uri = Android.Net.Uri.Parse("https://es.shopsite.example/soporte");
                    intent = new Intent(Intent.ActionView, uri);
                }
                else if (IxtaLialication.Current.CountryCode.Equals("MX"))
                {
                    Android.Net.Uri uri = Android.Net.Uri.Parse("https://mx.shopsite.example/soporte");
                    intent = new Intent(Intent.ActionView, uri);
                }
                else if (IxtaLialication.Current.CountryCode.Equals("NL"))
                {
                    Android.Net.Uri uri = Android.Net.Uri.Parse("https://nl.shopsite.example/soporte");
                    intent = new Intent(Intent.ActionView, uri);
                }
                else if (IxtaLialication.Current.CountryCode.Equals("PL"))
                {
                    Android.Net.Uri uri = Android.Net.Uri.Parse("https://pl.shopsite.example/site/support");
                    intent = new Intent(Intent.ActionView, uri);
                }
                else
                {
                    // Any code not listed above, such as "US", opens the in-app support screen.
                    intent = new Intent(Android.App.Application.Context, typeof(IxtaLia.Activities.SupportMainActivity));
                }
                // If no activity can handle the intent, the resulting exception is caught by the
                // empty catch.
                activityInstance.StartActivity(intent);
            }
            catch (Exception) { }
        }
    }
}
