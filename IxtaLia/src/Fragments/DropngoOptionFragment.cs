/*
 * Offers the drop-and-go choices: drop items at a nearby store, or pack and ship them. Setup fills
 * the instruction text with a configured number of days. When the shipping-note setting is on, it
 * can show two HTML notes read from preferences in WebViews; when the setting is off, a fixed
 * additional note is shown instead. Button handlers are attached in OnResume and removed in
 * OnPause. Drop-to-store is passed to the host activity's openFragment, while pack-and-ship opens
 * the payment details screen and records the order type.
 */
using System;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities;
using IxtaLia.Activities.Checkout;
using static Android.Widget.AdapterView;
using RalriLin.Entities;
using Xamarin.Essentials;
using Android.Content;
using IxtaLia.Helpers;
using GarvaNo;
using Android.Webkit;
using Android.Text.Method;
using Android.Text;
using Android.Views.InputMethods;
using RalriLin.Helpers;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace IxtaLia.Fragments
{
    class DropngoOptionFragment : Fragment
    {
        /// <summary>
        /// Host activity. It must be set before the drop-to-store button is tapped, because that
        /// handler calls openFragment on it directly.
        /// </summary>
        public DropngoActivity objActvity;
        View fragmentView;
        TextView mainToolbarTitleTextView;
        Button btnDropToStore;
        Button btnPacknShipUs;
        TextView txtInstruction;
        private WebView webviewDropNearestStoreText, webviewPackShipText;
        private LinearLayout packshiptextcontainer, DropNearestStoreTextContainer;
        private LinearLayout additionalnote;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (savedInstanceState == null)
                savedInstanceState = this.Arguments;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            fragmentView = inflater.Inflate(Resource.Layout.fragment_dropngo_options, null);
            FindControls();
            SetupActivity();
            return fragmentView;
        }
        void FindControls()
        {
            btnDropToStore = fragmentView.FindViewById<Button>(Resource.Id.btnDropToStore);
            btnPacknShipUs = fragmentView.FindViewById<Button>(Resource.Id.btnPacknShipUs);
            txtInstruction = fragmentView.FindViewById<TextView>(Resource.Id.txtInstruction);
            webviewDropNearestStoreText = fragmentView.FindViewById<WebView>(Resource.Id.webviewDropNearestStoreText);
            webviewPackShipText = fragmentView.FindViewById<WebView>(Resource.Id.webviewPackShipText);
            packshiptextcontainer = fragmentView.FindViewById<LinearLayout>(Resource.Id.packshiptextcontainer);
            DropNearestStoreTextContainer = fragmentView.FindViewById<LinearLayout>(Resource.Id.DropNearestStoreTextContainer);
            additionalnote = fragmentView.FindViewById<LinearLayout>(Resource.Id.additionalnote);

        }
        void SetupActivity()
        {
            var strInstruction = Common.GetStringResource(Activity, Resource.String.msgDropNGoInstruction);
           // Every capital "X" in the instruction resource is replaced by the
           // HonorTestDropStorePriceInDays setting, so a value of 14 turns each "X" into "14".
           strInstruction = strInstruction.Replace("X", IxtaLialication.Current.AppSettings.HonorTestDropStorePriceInDays.ToString() ?? "");
            txtInstruction.SetText(strInstruction, TextView.BufferType.Normal);
            // When the setting is on, setWebviewText decides what is shown. If either stored text
            // is missing, that method changes no visibility.
            if (IxtaLialication.Current.AppSettings.isDisplayLanraniaShippingNoteEnabled == true)
            {
                setWebviewText();
            }
            else
            {
                additionalnote.Visibility = ViewStates.Visible;
                packshiptextcontainer.Visibility = ViewStates.Gone;
                DropNearestStoreTextContainer.Visibility = ViewStates.Gone;
            }
        }

        private void setWebviewText()
        {
            string packtext = Helpers.PreferenceHelper.With(Activity).GetString("packShipText", null);
            string dnpngotext = Helpers.PreferenceHelper.With(Activity).GetString("dnpngotext", null);
            // Both stored texts must be non-empty. Otherwise nothing here changes, and the three
            // containers keep the visibility set in the layout.
            if (!string.IsNullOrEmpty(packtext) && !string.IsNullOrEmpty(dnpngotext))
            {
                additionalnote.Visibility = ViewStates.Gone;
                packshiptextcontainer.Visibility = ViewStates.Visible;
                DropNearestStoreTextContainer.Visibility = ViewStates.Visible;
                // Each stored HTML fragment is wrapped in a full page with black text on a light
                // grey background.
                string html = "<html><head><style type=\"text/css\">body{color: #000; background-color: #ededed;}</style></head><body>" + packtext + "</body></html>";
                string htmlDropNearestStore = "<html><head><style type=\"text/css\">body{color: #000; background-color: #ededed;}</style></head><body>" + dnpngotext + "</body></html>";

                // The asset base URL makes relative references inside the stored HTML resolve
                // against the app's bundled assets.
                webviewPackShipText.LoadDataWithBaseURL("file:///android_asset/", html, "text/html", "utf-8", null);
                webviewPackShipText.SetWebViewClient(new CustomWebViewClient(this.Activity));

                webviewDropNearestStoreText.LoadDataWithBaseURL("file:///android_asset/", htmlDropNearestStore, "text/html", "utf-8", null);
                webviewDropNearestStoreText.SetWebViewClient(new CustomWebViewClient(this.Activity));
            }
        }
        public override void OnResume()
        {
            base.OnResume();
            // Calls the host's setToolBarTitle with 0 each time this screen resumes.
            if (objActvity != null)
                objActvity.setToolBarTitle(0);
            if (btnDropToStore != null)
            {
                btnDropToStore.Click += OnDropToStoreButtonClick;
            }
            if (btnPacknShipUs != null)
            {
                btnPacknShipUs.Click += OnPacknShipUsButtonClick;
            }
        }
        public override void OnPause()
        {
            base.OnPause();
            if (btnDropToStore != null)
            {
                btnDropToStore.Click -= OnDropToStoreButtonClick;
            }
            if (btnPacknShipUs != null)
            {
                btnPacknShipUs.Click -= OnPacknShipUsButtonClick;
            }
        }
        void OnDropToStoreButtonClick(object sender, EventArgs e)
        {
            objActvity.openFragment();
        }
        void OnPacknShipUsButtonClick(object sender, EventArgs e)
        {
            // StartActivity only queues the launch, so the order type set below is in place before
            // the payment screen is created.
            Intent pdata = new Intent(this.Activity.ApplicationContext, typeof(PaymentDetailsActivity));
            StartActivity(pdata);
            IxtaLialication.Current.CheckoutData.OrderType = EnumOrderType.PackNShip;
        }
    }
}
