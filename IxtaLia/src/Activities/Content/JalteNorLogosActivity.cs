/*
 * Shows a logo in three variants, each with a link that opens the matching logo file.
 * SetupActivity loads the same country-specific logo image into all three image views, while
 * InitVariables gives each text view a click handler that passes a different file URL to ViewLogo.
 * Every URL is built from IxtaLialication.Current.CountryCode in lower case, so a code of "AB"
 * gives a host starting with "ab.". ViewLogo hands the URL to whichever installed app can view it.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Widget;
using IxtaLia.Helpers;
using Object = Java.Lang.Object;

namespace IxtaLia.Activities.Content
{
    /// <summary>
    /// SingleTask keeps one instance per task, so returning to this screen reuses it without
    /// running OnCreate again.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
	public class JalteNorLogosActivity : BaseActivity
	{
        ImageView imgCMYK;
        ImageView imgNewsPrint;
        ImageView imgWeb;
        
        TextView subTitleText;
        TextView txtViewCMYK;
        TextView txtViewNewsPrint;
        TextView txtViewWeb;

        string fileName;

        private Uri imageUri;


        protected override int layoutResource => Resource.Layout.activity_jaltenor_logos;
        protected override string screenName => "JalteNor Logos Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The views must be found before InitVariables and SetupActivity use them.
            FindControls();
            InitVariables();
            SetupActivity();
        }

        protected override void OnResume()
		{
			base.OnResume();
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		#region Helper Methods

		/// <summary>
		/// Find controls
		/// </summary>
		private void FindControls()
		{
			subTitleText = FindViewById<TextView>(Resource.Id.id_title_text);
			imgCMYK = FindViewById<ImageView>(Resource.Id.id_imgCMYK);
			imgNewsPrint = FindViewById<ImageView>(Resource.Id.id_imgNewsPrint);
			imgWeb = FindViewById<ImageView>(Resource.Id.id_imgWeb);
			txtViewCMYK = FindViewById<TextView>(Resource.Id.id_tvCMYK);
			txtViewNewsPrint = FindViewById<TextView>(Resource.Id.id_tvNewsPrint);
			txtViewWeb = FindViewById<TextView>(Resource.Id.id_tvWeb);
        }

        private void InitVariables()
        {
            // Link movement and link colour affect only link spans inside the text view's text; a
            // tap on the whole view is handled by the lambda below.
            txtViewCMYK.LinksClickable = true;
            txtViewCMYK.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            txtViewCMYK.SetLinkTextColor(Android.Graphics.Color.ParseColor("#63a0fc"));

            // Handlers are attached once in OnCreate rather than on each resume, so they stay
            // attached for the activity's lifetime.
            txtViewCMYK.Click += (sender, e) => {
                this.ViewLogo("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".static.shop.example/images/logos/JalteNor_Logo_Rich_black_CMYK-01.png"); };

            txtViewNewsPrint.LinksClickable = true;
            txtViewNewsPrint.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            txtViewNewsPrint.SetLinkTextColor(Android.Graphics.Color.ParseColor("#63a0fc"));

            txtViewNewsPrint.Click += (sender, e) => {
                this.ViewLogo("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".static.shop.example/images/logos/JalteNor_Logo_1002525_black_CMYK_h150mm.svg"); };

            txtViewWeb.LinksClickable = true;
            txtViewWeb.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            txtViewWeb.SetLinkTextColor(Android.Graphics.Color.ParseColor("#63a0fc"));

            txtViewWeb.Click += (sender, e) => {
                this.ViewLogo("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".static.shop.example/images/logos/JalteNor_Logo_Rich_black_RGB-01.png"); };
        }

        /// <summary>
        /// Setup activity by initializing actionbar,Setting header text
        /// </summary>
        private void SetupActivity()
        {
            subTitleText.Text = Common.GetStringResource(this, Resource.String.str_heading_logos);

            // The same logo URL is loaded into each image view; the text views, not the images,
            // decide which file variant is opened.
            ImageLoadHelper.GetInstance().ImageLoad("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".static.shop.example/images/logos/jaltenor_logo.png", Resource.Drawable.logo_brandImg_placeholder, Resource.Drawable.logo_brandImg_not_found, imgCMYK, 2);

            ImageLoadHelper.GetInstance().ImageLoad("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".static.shop.example/images/logos/jaltenor_logo.png", Resource.Drawable.logo_brandImg_placeholder, Resource.Drawable.logo_brandImg_not_found, imgNewsPrint, 2);

            ImageLoadHelper.GetInstance().ImageLoad("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".static.shop.example/images/logos/jaltenor_logo.png", Resource.Drawable.logo_brandImg_placeholder, Resource.Drawable.logo_brandImg_not_found, imgWeb, 2);
        }

        #endregion

        private void ViewLogo(string url)
        {
            // An ACTION_VIEW intent lets a browser or viewer app open the file; if no installed
            // app can handle the URL, StartActivity throws ActivityNotFoundException.
            Intent intent = new Intent(Intent.ActionView, Uri.Parse(url));
            this.StartActivity(intent);
        }
    }
}
