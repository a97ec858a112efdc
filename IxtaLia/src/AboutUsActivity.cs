/*
 * Shows the About Us screen: a web view filled with remote HTML and a set of text links, each of
 * which opens another screen. OnCreate first finds the views, then sets the link captions, then
 * starts the HTML load and picks whether the counterfeit-policy link is shown from the current
 * country code. Click handlers are attached in OnResume and detached in OnPause, so each handler
 * is attached only while the screen is in the foreground. Three of the links, and the counterfeit
 * one, open AboutUsCommonActivity with a content suffix, a content key and a title. The logos and
 * press links open their own activities with no extras.
 */
using Android.App;
using Android.Preferences;
using Android.Runtime;
using Android.Widget;
using Android.Content;
using Android.OS;
using System;
using IxtaLia.Helpers;
using RalriLin;
using Android.Webkit;

namespace IxtaLia
{
    [Activity(Label = "", LaunchMode = Android.Content.PM.LaunchMode.SingleTask, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AboutUsActivity : IxtaLia.Activities.BaseActivity
    {

        /// <summary>
        /// Fields are filled by FindControls and read by every later step, so FindControls must run
        /// before SetText, SetupActivity and OnResume.
        /// </summary>
        TextView txtJalteNorHistory;
        TextView txtJalteNorPeople;
        TextView txtAboutPaul;
        TextView txtPressClippings;
        TextView txtJalteNorLogos;
        TextView subTitleTextView;
        TextView txtCounterfeit;
        WebView txtAboutUsText;
        protected override int layoutResource
        {
            get { return Resource.Layout.AboutUsActivity; }
        }
        protected override string screenName
        {
            get { return "About-Us Screen"; }
        }
        /// <summary>
        /// The order matters: SetText and SetupActivity dereference the fields that FindControls
        /// assigns, and would throw on null if it ran later.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            SetText();
            SetupActivity();
        }
        /// <summary>
        /// The captions come from string resources. The same resource ids are passed again as the
        /// "Title" extra by the click handlers, so each opened screen's title matches the link
        /// text.
        /// </summary>
        private void SetText()
        {
            txtJalteNorHistory.Text = Common.GetStringResource(this, Resource.String.JalteNorHistoryLabel);
            txtJalteNorPeople.Text = Common.GetStringResource(this, Resource.String.TxtAboutUsPeopleText);
            txtPressClippings.Text = Common.GetStringResource(this, Resource.String.PressClippingsLink);
            txtAboutPaul.Text = Common.GetStringResource(this, Resource.String.AboutPaulHeading);
            txtJalteNorLogos.Text = Common.GetStringResource(this, Resource.String.JalteNorLogosLabel);
        }
        private void FindControls()
        {
            subTitleTextView = FindViewById<TextView>(Resource.Id.txtSubTitle);
            txtAboutUsText = FindViewById<WebView>(Resource.Id.txtAboutUsText);
            txtJalteNorHistory = FindViewById<TextView>(Resource.Id.txtJaltenorHistory);
            txtJalteNorPeople = FindViewById<TextView>(Resource.Id.txtJalteNorPeople);
            txtAboutPaul = FindViewById<TextView>(Resource.Id.txtAboutPaul);
            txtPressClippings = FindViewById<TextView>(Resource.Id.txtPressClippings);
            txtJalteNorLogos = FindViewById<TextView>(Resource.Id.txtJalteNorLogos);
            txtCounterfeit = FindViewById<TextView>(Resource.Id.txtCounterfeit);
        }

        private async void SetupActivity()
        {
            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.AboutUsTitle);
            HTMLHandler html = new HTMLHandler(this, "https://" + IxtaLialication.Current.CountryCode.ToLower() ,0, txtAboutUsText,null, subTitleTextView, "about/jaltenor/body", true);
            html.LoadHTMLData();
            txtAboutUsText.Visibility = Android.Views.ViewStates.Visible;

            // Only AU, IN, UK and IE turn the counterfeit link visible. For any other code this
            // method leaves that view's visibility unchanged.
            if (IxtaLialication.Current.CountryCode == "AU" || IxtaLialication.Current.CountryCode == "IN" || IxtaLialication.Current.CountryCode == "UK" || IxtaLialication.Current.CountryCode == "IE")
            {
                txtCounterfeit.Visibility = Android.Views.ViewStates.Visible;
            }
            

        }
        /// <summary>
        /// Each subscription is paired with an unsubscription in OnPause. Without that pairing,
        /// every resume would add another copy of the handler, and one tap would open the target
        /// screen several times. The null checks skip views missing from the layout.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (txtJalteNorHistory != null)
                txtJalteNorHistory.Click += OnHistoryTextClicked;
            if (txtJalteNorPeople != null)
                txtJalteNorPeople.Click += OnJalteNorPeopleTextClicked;
            if (txtAboutPaul != null)
                txtAboutPaul.Click += OnAboutPaulTextClicked;
            if (txtJalteNorLogos != null)
                txtJalteNorLogos.Click += OnJalteNorLogosClicked;
            if (txtPressClippings != null)
                txtPressClippings.Click += OnPressClippingClicked;
            if (txtCounterfeit != null)
                txtCounterfeit.Click += OnCounterfeitClicked;
        }


        protected override void OnPause()
        {
            base.OnPause();
            if (txtJalteNorHistory != null)
                txtJalteNorHistory.Click -= OnHistoryTextClicked;
            if (txtJalteNorPeople != null)
                txtJalteNorPeople.Click -= OnJalteNorPeopleTextClicked;
            if (txtAboutPaul != null)
                txtAboutPaul.Click -= OnAboutPaulTextClicked;
            if (txtJalteNorLogos != null)
                txtJalteNorLogos.Click -= OnJalteNorLogosClicked;
            if (txtPressClippings != null)
                txtPressClippings.Click -= OnPressClippingClicked;
            if (txtCounterfeit != null)
                txtCounterfeit.Click -= OnCounterfeitClicked;
        }


        /// <summary>
        /// The "dataContent" extra is a host-and-path suffix beginning with a dot, and "contentKey"
        /// names the body to load. The other handlers that open AboutUsCommonActivity follow the
        /// same three-extra pattern.
        /// </summary>
        private void OnHistoryTextClicked(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(AboutUsCommonActivity));
            intent.PutExtra("dataContent", ".m.shop.example/site/history");
            intent.PutExtra("contentKey", "about/history/body");
            intent.PutExtra("Title", Common.GetStringResource(this, Resource.String.JalteNorHistoryLabel));
            StartActivity(intent);
        }
        private void OnJalteNorPeopleTextClicked(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(AboutUsCommonActivity));
            intent.PutExtra("dataContent", ".m.shop.example/site/people");
            intent.PutExtra("contentKey", "about/people/body");
            intent.PutExtra("Title", Common.GetStringResource(this, Resource.String.TxtAboutUsPeopleText));
            StartActivity(intent);
        }
        private void OnAboutPaulTextClicked(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(AboutUsCommonActivity));
            intent.PutExtra("dataContent", ".m.shop.example/site/founder");
            intent.PutExtra("contentKey", "about/founder/body");
            intent.PutExtra("Title", Common.GetStringResource(this, Resource.String.AboutPaulHeading));
            StartActivity(intent);
        }
        /// <summary>
        /// Opens the logos screen directly, passing no extras.
        /// </summary>
        private void OnJalteNorLogosClicked(object sender, EventArgs e)
        {
            this.StartActivity(typeof(IxtaLia.Activities.Content.JalteNorLogosActivity));
        }
        private void OnPressClippingClicked(object sender, EventArgs e)
        {
            this.StartActivity(typeof(IxtaLia.Activities.Content.PressFeedActivity));
        }
        private void OnCounterfeitClicked(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(AboutUsCommonActivity));
            intent.PutExtra("dataContent", ".m.shop.example/site/counterfeitProductPolicy");
            intent.PutExtra("contentKey", "about/counterfeitProductPolicy/body");
            intent.PutExtra("Title", Common.GetStringResource(this, Resource.String.CounterfeitProductPolicyLink));
            StartActivity(intent);
        }
    }
}
