/*
 * Shows one basket tab inside BasketActivity: a RecyclerView of basket items with cash and voucher
 * totals, a checkout button, an empty state, an error layout with a retry button, and an HTML
 * shipping note in a WebView. The activity pushes data in through UpdateFragmentData, which stores
 * it in the static lanraNiaBasketData that every other method then reads and edits. Quantity
 * changes and removals go through UpdateData and RemoveData. These write to the local database
 * when the user id is 0 and call UserSession server tasks otherwise, then redraw through
 * RefreshAdapterData, UpdateFooter and UpdateUI. Checkout re-reads the server basket and compares
 * it with the local copy, then checks post-login settings and the app version, copies the basket
 * into the global CheckoutData and opens the next activity.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using IxtaLia.Activities;
using IxtaLia.Activities.Checkout;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using IxtaLia.Helpers.AppAnalytics;
using IxtaLia.Helpers.Commons;
using IxtaLia.Helpers.Models;
using IxtaLia.Helpers.OAuth;
using RalriLin;
using RalriLin.EntitiesV1.Content;
using RalriLin.EntitiesV1.Settings;
using RalriLin.Entities;
using RalriLin.Helpers.Models;
using RalriLin.Messages.Checkout;
using RalriLin.RepositoriesV1.Content;
using GarvaNo;
using GarvaNo.Data;
using Google.Android.Material.Snackbar;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using OAuthMessages = IxtaLia.Helpers.OAuth.OAuthMessages;
using Member = RalriLin.Helpers.Models.Member;

namespace IxtaLia.Fragments
{
    /// <summary>
    /// Basket tab fragment hosted by BasketActivity. Nearly all of its work reads and writes the
    /// static lanraNiaBasketData and then redraws from it. The host activity reference objActvity
    /// is not assigned in this class, so whoever creates the fragment must set it before the
    /// visibility setter, Retry, SetGlobalData, RemoveData or UpdateFooter runs.
    /// </summary>
    public class LanraniaFragment : AndroidX.Fragment.App.Fragment, BasketActivity.sendBoxIdInterFace
    {
        private View fragmentView;
        public Button btnStartShopping;
        public Button btnCheckoutNow;
        public Button btnRetry;
        private LinearLayout footerView;
        private LinearLayout errorLayout;
        private LinearLayout shipingnotecontainer;
        private TextView txtViewNoItemsText;
        private TextView txtErrorTitle;
        private TextView txtErrorDescription;
        /// <summary>
        /// Re-entry guard for the checkout handler. It is set when the server round trip starts and
        /// reset at the end of the handler and in OnResume, so a second tap while a checkout is in
        /// flight does not start another one.
        /// </summary>
        bool clicked = false;
        /// <summary>
        /// When true, UpdateUI skips the normal basket layout and calls ShowError instead. In that
        /// mode the errorSubtitle field must be non-null, because UpdateUI calls Equals on it.
        /// </summary>
        public bool isInErrorState = false; //To check whether any error occured or not.
        /// <summary>
        /// Set in the finally block of UpdateFragmentData. OnCreateView checks it so that basket
        /// data that arrived before the view existed is drawn as soon as the view is built.
        /// </summary>
        public bool isLoadingComplete = false;
        /// <summary>
        /// Host activity, used for the keyboard, tab styling, progress dialog state, reloads and
        /// the basket type. It is public and must be assigned from outside before this fragment's
        /// handlers run.
        /// </summary>
        public BasketActivity objActvity;
        /// <summary>
        /// Static, so it is shared by every instance of this fragment and outlives a single view.
        /// OnCreate only creates an empty one when none exists, so data loaded earlier survives a
        /// new fragment instance.
        /// </summary>
        public static BasketData lanraNiaBasketData;
        /// <summary>
        /// Member id passed in by UpdateFragmentData. The value 0 marks a basket that lives only in
        /// the local database; see isLocalBasket.
        /// </summary>
        int userId = 0;
        /// <summary>
        /// Cash total of the basket at the time of the last UpdateFooter or sendBasketItem call.
        /// Checkout compares it with the minimum cash amount, and SetGlobalData copies it into
        /// CheckoutData.
        /// </summary>
        decimal totalCashAmount = 0;
        decimal totalVoucherAmount = 0;
        /// <summary>
        /// True when UpdateFragmentData received user id 0. RemoveData and UpdateData then change
        /// App.Database instead of calling the server.
        /// </summary>
        bool isLocalBasket;
        public string errorTitle;
        /// <summary>
        /// Read by UpdateUI in the error state. The handlers below declare locals with the same
        /// name, so their messages go to toasts and snackbars and never into this field.
        /// </summary>
        public string errorSubtitle;
        /// <summary>
        /// Copied from Arguments once in OnCreate and kept across later OnCreate calls on the same
        /// instance.
        /// </summary>
        Bundle bundle;
        AndroidX.RecyclerView.Widget.RecyclerView lanraNiaRecyclerView;
        public LanraniaBasketAdapter lanraNiaAdapter;
        private string currencySymbol;
        ProgressDialog progressDialog;
        ProgressBar progressBarLanraNia;
        AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager layoutManager;
        /// <summary>
        /// Items whose BoxBuyAllowed is true but BoxWebBuyAllowed is false. RefreshAdapterData
        /// rebuilds this list, and RemoveBoxflagItems and AddBoxflagItemsToSfl consume it. It stays
        /// null until RefreshAdapterData has run on a non-empty basket.
        /// </summary>
        List<BasketItem> boxWebDontBuyList;
        /// <summary>
        /// Items whose BoxBuyAllowed is false. It is built and consumed the same way as
        /// boxWebDontBuyList and has no items in common with it.
        /// </summary>
        List<BasketItem> boxDontBuyList;
        private WebView webviewShipmentText;
        private ImageView ivCloseShippingNote;
        private string packShip;
        private string dnpngotext;
        private string basketPackship;
        /// <summary>
        /// Basket shipping note read from preferences in OnCreate. When it is non-empty, UpdateUI
        /// prefers it over the text that getContentData fetches.
        /// </summary>
        private string packandshipPref;

        /// <summary>
        /// Makes sure the shared basket exists, caches the currency symbol and prepares a progress
        /// dialog. It then starts the content download only when the basket shipping note is not
        /// yet stored in preferences.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Both the object and its item list are created, so later code can read
            // BasketItems.Count without a null check on the list.
            if (lanraNiaBasketData == null)
            {
                lanraNiaBasketData = new BasketData();
                lanraNiaBasketData.BasketItems = new List<BasketItem>();
            }
            currencySymbol = IxtaLialication.Current.CurrencySymbol;

            if (bundle == null)
            {
                bundle = this.Arguments;
            }

            progressDialog = new ProgressDialog(Activity) { Indeterminate = true };
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Helpers.Common.GetStringResource(Activity, Resource.String.LoadingCaption));
            progressDialog.SetCancelable(false);

            // getContentData writes this same key. Once a fetch has succeeded, later fragment
            // creations find the text here and skip the network call.
            packandshipPref = PreferenceHelper.With(Activity).GetString("basketPackship", null);

            if (string.IsNullOrEmpty(packandshipPref))
            {
                // Started without awaiting. getContentData catches all of its own exceptions, so a
                // failed fetch leaves the note fields empty and UpdateUI hides the note.
                _ = getContentData();
            }
        }
        /// <summary>
        /// Downloads three content entries by key and stores each text both in a field and in
        /// preferences under its own key. Results are matched by key, so the order the repository
        /// returns them in does not matter. Keys that are missing from the result leave their field
        /// unchanged. Every exception type is caught and ignored, so a timeout or network failure
        /// means no shipping note is shown.
        /// </summary>
        private async Task getContentData()
        {
            List<string> contentKeys = new List<string>();
            contentKeys.Add("lanrania/shipment/pack-and-ship-note");
            contentKeys.Add("lanrania/shipment/drop-and-go-note");
            contentKeys.Add("lanrania/basket/pack-and-ship-note");
            try
            {
                // The second argument 5 is passed as it stands to ContentRepository.GetContent.
                List<Content> getcontdetails = await ContentRepository.GetContent(contentKeys, 5);
                // A null result is treated like an empty one, and nothing is stored.
                if (getcontdetails != null)
                {
                    for (int i = 0; i < getcontdetails.Count; i++)
                    {
                        if (getcontdetails[i].contentKey.Equals("lanrania/shipment/pack-and-ship-note"))
                        {
                            packShip = getcontdetails[i].content.ToString();
                            PreferenceHelper.With(Activity).PutString("packShipText", packShip);
                        }
                        if (getcontdetails[i].contentKey.Equals("lanrania/shipment/drop-and-go-note"))
                        {
                            dnpngotext = getcontdetails[i].content.ToString();
                            PreferenceHelper.With(Activity).PutString("dnpngotext", dnpngotext);
                        }
                        if (getcontdetails[i].contentKey.Equals("lanrania/basket/pack-and-ship-note"))
                        {
                            basketPackship = getcontdetails[i].content.ToString();
                            PreferenceHelper.With(Activity).PutString("basketPackship", basketPackship);
                        }
                    }
                }
            }
            catch (System.TimeoutException)
            {
            }
            catch (System.Net.WebException)
            {
            }
            catch (System.ApplicationException)
            {
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Inflates the basket layout, looks up its views and installs a vertical
        /// LinearLayoutManager. The adapter is created here but attached to the RecyclerView only
        /// in UpdateFragmentData or RefreshAdapterData. If data loaded before the view existed, the
        /// basket is drawn at once.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // With a null parent, the inflated root's layout parameters are not resolved against
            // the container.
            fragmentView = inflater.Inflate(Resource.Layout.LanraniaBasket, null);

            FindControls();

            // NestedScrollingEnabled is set only on API level 21 and above.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                lanraNiaRecyclerView.NestedScrollingEnabled = true;
            }

            layoutManager = new AndroidX.RecyclerView.Widget.LinearLayoutManager(Activity);
            lanraNiaRecyclerView.SetLayoutManager(layoutManager);

            // The visibility setter refreshes only after this adapter exists, so a tab switch
            // before the view is created redraws nothing.
            lanraNiaAdapter = new LanraniaBasketAdapter(Activity, this);

            // Covers the order in which UpdateFragmentData ran before the view existed. At that
            // time the adapter was null and nothing could be drawn.
            if (isLoadingComplete)
            {
                UpdateUI(true);
                RefreshAdapterData();
            }

            return fragmentView;
        }

        /// <summary>
        /// Called when the pager shows or hides this tab. It hides the keyboard, refreshes the list
        /// from lanraNiaBasketData once the view exists, and restyles the tab through the activity
        /// when save-for-later is on and the tab has become visible.
        /// </summary>
        public override bool UserVisibleHint
        {
            get { return base.UserVisibleHint; }
            set
            {
                // Runs before the adapter check, so objActvity must already be set whenever the
                // pager changes this hint.
                objActvity.HideKeyboard(lanraNiaRecyclerView);
                base.UserVisibleHint = value;

                if (lanraNiaAdapter != null)
                {
                    RefreshAdapterData();

                    // UserVisibleHint here reads the value that was just stored by
                    // base.UserVisibleHint.
                    if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && UserVisibleHint)
                    {
                        objActvity.setLanraNiaTabTextColor();
                        objActvity.refreshSaveForLaterBackground(EnumBasketType.Lanrania);
                    }
                }
            }
        }
        /// <summary>
        /// Resets the checkout guard and subscribes the click handlers. OnPause removes the same
        /// handlers, so each resume/pause pair leaves exactly one subscription while the fragment
        /// is visible.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            clicked = false;
            if (btnStartShopping != null)
            {
                btnStartShopping.Click += OnStartShoppingClick;
            }
            if (btnCheckoutNow != null)
            {
                btnCheckoutNow.Click += OnCheckoutNowButtonClick;
            }
            if ((btnRetry != null))
            {
                btnRetry.Click += Retry;
            }
            if ((ivCloseShippingNote != null))
            {
                ivCloseShippingNote.Click += OnHideShippingNote;
            }
        }
        public void Retry(object sender, EventArgs e)
        {
            // Shows the activity's progress dialog before the reload starts, so UpdateFooter will
            // not switch to the empty state while the reload is running.
            objActvity.InitializenStartProgressDialog();
            // Retry reloads both the lanrania and we-sell baskets through the activity, which then
            // calls UpdateFragmentData again.
            objActvity.GetLanraNiaWeSellBasket(EnumBasketType.Both);
        }
        /// <summary>
        /// Unsubscribes the handlers added in OnResume and hides the empty-state button and text.
        /// The next UpdateUI call shows them again if the basket is still empty.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            if (btnStartShopping != null)
            {
                btnStartShopping.Click -= OnStartShoppingClick;
            }

            if (btnCheckoutNow != null)
            {
                btnCheckoutNow.Click -= OnCheckoutNowButtonClick;
            }
            // btnStartShopping and txtViewNoItemsText are dereferenced here without the null
            // checks used above, so the view must have been created before this fragment pauses.
            if (btnStartShopping.Visibility == Android.Views.ViewStates.Visible)
            {
                btnStartShopping.Visibility = Android.Views.ViewStates.Gone;
            }

            if (txtViewNoItemsText.Visibility == Android.Views.ViewStates.Visible)
            {
                txtViewNoItemsText.Visibility = Android.Views.ViewStates.Gone;
            }
            if (btnRetry != null)
            {
                btnRetry.Click -= Retry;
            }
            if (ivCloseShippingNote != null)
            {
                ivCloseShippingNote.Click -= OnHideShippingNote;
            }
        }
        /// <summary>
        /// Opens HomeActivity from the empty-basket state.
        /// </summary>
        private void OnStartShoppingClick(object sender, EventArgs e)
        {
            this.Activity.StartActivity(typeof(HomeActivity));
        }
        /// <summary>
        /// Checkout runs through a chain of gates. The feature must be enabled, the cash total must
        /// reach the minimum, and the user must be logged in. The server basket must then match the
        /// local one, and the installed version must meet minVersion. Only then does it open the
        /// next activity. Each failed gate shows a toast, alert or snackbar and stays on this
        /// screen. The button is disabled during the server calls and enabled again at the end,
        /// unless the force-update branch returns early.
        /// </summary>
        private async void OnCheckoutNowButtonClick(object sender, EventArgs e)
        {
            // With checkout switched off in app settings, a toast is shown and no request is made.
            if (IxtaLialication.Current.AppSettings.isLanraNiaCheckoutEnabled == false)
            {
                Common.ShowToastNew(Activity, Helpers.Common.GetStringResource(Activity, Resource.String.LanraniaBasketMessage), ToastLength.Short);
                return;
            }

            // A minimum of 0 or less disables this check. For example, a minimum of 10 with a cash
            // total of 8 shows the alert and stops, while a total of 10 passes.
            if (IxtaLialication.Current.AppSettings.LanraniaMinimumBasketCashAmount > 0 && totalCashAmount < (decimal)IxtaLialication.Current.AppSettings.LanraniaMinimumBasketCashAmount)
            {
                AlertDialog alert = new AlertDialog.Builder(Context).Create();
                // For these two country codes the currency symbol is placed after the amount, for
                // example "10" followed by the symbol. Every other country gets the symbol before
                // the amount.
                if (IxtaLialication.Current.CountryCode.Equals("IC") || IxtaLialication.Current.CountryCode.Equals("ES"))
                {
                    alert.SetMessage(Helpers.Common.GetStringResource(Activity, Resource.String.MinimumBasketCashAmountWePay) + " " + IxtaLialication.Current.AppSettings.LanraniaMinimumBasketCashAmount.ToString() + currencySymbol);
                }
                else
                {
                    alert.SetMessage(Helpers.Common.GetStringResource(Activity, Resource.String.MinimumBasketCashAmountWePay) + " " + currencySymbol + IxtaLialication.Current.AppSettings.LanraniaMinimumBasketCashAmount.ToString());
                }
                // The OK handler is empty, because an AlertDialog button dismisses the dialog by
                // itself.
                alert.SetButton("OK", (object c, DialogClickEventArgs ev) =>
                {
                }
               );
                alert.Show();
                return;
            }
            ISharedPreferences audioSharedPreferences = null;
            // Local message text; it shadows the errorSubtitle field, which stays unchanged here.
            string errorSubtitle = null;
            try
            {
                // A fresh dialog replaces the one built in OnCreate. It is dismissed on the UI
                // thread at the end of this handler.
                progressDialog = new ProgressDialog(Activity) { Indeterminate = true };
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.SetMessage(Helpers.Common.GetStringResource(Activity, Resource.String.LoadingCaption));
                progressDialog.SetCancelable(false);
                progressDialog.Show();

                PostLoginSettings objPostLoginSettings = null;

                if (audioSharedPreferences == null)
                {
                    audioSharedPreferences = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(IxtaLialication.Current.CurrentContext);
                }
                // The login flag is read from encrypted preferences. When clicked is already true,
                // control falls through to the sign-in branch below, just as it does for a user
                // who is not logged in.
                if (clicked == false && PreferenceHelper.With(IxtaLialication.Current.CurrentContext).GetDecryptedBoolean("isLoggedIn", false))
                {
                    clicked = true;
                    btnCheckoutNow.Enabled = false;
                    // The member's server basket is requested in Live mode, and the reply is
                    // mapped through PopulateModel before it is compared.
                    var parm = new OAuthMessages.GetBasketParms() { MemberId = userId, Mode = RalriLin.Entities.Mode.Live };
                    var task = UserSession.PerformTask("GetBasketItems", parm, Activity);
                    RalriLin.Messages.Checkout.Basket.BasketData objLanraNiaBsktResp = await task;

                    if (objLanraNiaBsktResp != null)
                    {
                        if (objLanraNiaBsktResp.LanraNiaItems != null)
                        {
                            var webuylist = lanraNiaBasketData.BasketItems;
                            var serverlist = PopulateModel(objLanraNiaBsktResp).BasketItems;

                            // Both lists are sorted by BoxId so that item order does not affect
                            // the comparison. Items with the same id in a different order still
                            // compare equal.
                            var webuylistOrder = webuylist.OrderBy(a => a.BoxId);
                            var serverlistOrder = serverlist.OrderBy(a => a.BoxId);

                            // Every serialized property takes part in the comparison. A field that
                            // the local items carry but PopulateModel leaves at its default makes
                            // the strings differ and sends control to the basket-updated branch.
                            var lanraniaJson = JsonConvert.SerializeObject(webuylistOrder);
                            var serverlistJson = JsonConvert.SerializeObject(serverlistOrder);

                            if (String.Compare(lanraniaJson, serverlistJson) == 0)
                            {
                                // The member id for the settings call comes from the serialized
                                // user data in encrypted preferences, not from the userId field.
                                var userdata = JsonConvert.DeserializeObject<Member>(PreferenceHelper.With(Activity.ApplicationContext).GetDecryptedString("userDataSerialized", ""));
                                var req = new PostLoginSettingParams { UserId = userdata.MemberId, PlatformId = 5, AppVersion = Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionCode, AppEnvironment = Helpers.Common.GetAppEnvironment() };
                                task = UserSession.PerformTask("GetPostLoginSettings", req, Activity);
                                objPostLoginSettings = (PostLoginSettings)await task;

                                // Copies the post-login flags into the shared AppSettings, then
                                // stores the whole AppSettings object as JSON under
                                // appSettingPostLogin for later reads.
                                if (objPostLoginSettings != null)
                                {
                                    PreferenceHelper.With(Activity).PutInt("minVersion", objPostLoginSettings.minVersion);
                                    IxtaLialication.Current.AppSettings.isLanraNiaVoucherEnabled = objPostLoginSettings.isLanraNiaVoucherEnabled;
                                    IxtaLialication.Current.AppSettings.isLanraNiaBitcoinEnabled = objPostLoginSettings.isLanraNiaBitcoinEnabled;
                                    IxtaLialication.Current.AppSettings.isLanraNiaBankTransferEnabled = objPostLoginSettings.isLanraNiaBankTransferEnabled;
                                    IxtaLialication.Current.AppSettings.isLanraNiaChequePaymentEnabled = objPostLoginSettings.isLanraNiaChequePaymentEnabled;
                                    IxtaLialication.Current.AppSettings.isLanraNiaPaypalEnabled = objPostLoginSettings.isLanraNiaPaypalEnabled;
                                    IxtaLialication.Current.AppSettings.IsDisclaimerOn = objPostLoginSettings.isDisclaimerOn;
                                    IxtaLialication.Current.AppSettings.isMyAccountEmailVerificationEnabled = objPostLoginSettings.isMyAccountEmailVerificationEnabled;
                                    IxtaLialication.Current.AppSettings.isPaypalWalletAddressEnabled = objPostLoginSettings.isPaypalWalletAddressEnabled;
                                    IxtaLialication.Current.AppSettings.ShippingLabelRetryMaxLimit = objPostLoginSettings.shippingLabelRetryMaxLimit;
                                    IxtaLialication.Current.AppSettings.IsLanraniaOrderShippingLabelEnabled = objPostLoginSettings.isLanraniaOrderShippingLabelEnabled;
                                    IxtaLialication.Current.AppSettings.iswebuyaddressdynamic = objPostLoginSettings.iswebuyaddressdynamic;
                                    IxtaLialication.Current.AppSettings.webuyaddressbranchid = objPostLoginSettings.webuyaddressbranchid;
                                    IxtaLialication.Current.AppSettings.isPasswordRequiredForEmailChange = objPostLoginSettings.isPasswordRequiredForEmailChange;
                                    IxtaLialication.Current.AppSettings.IdProofAgeLimit = objPostLoginSettings.IdProofAgeLimit;
                                    var Serialized = JsonConvert.SerializeObject(IxtaLialication.Current.AppSettings);
                                    PreferenceHelper.With(Activity).PutString("appSettingPostLogin", Serialized);
                                }
                                // A version code of 0 is rejected. For example, a version code of
                                // 120 with a minVersion of 118 proceeds, while a minVersion of 125
                                // takes the force-update branch.
                                if (Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionCode != 0 && Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionCode >= objPostLoginSettings.minVersion)
                                {
                                    Intent objIntent;
                                    EnumOrderType orderType;

                                    // The test-drop setting chooses between DropngoActivity with
                                    // the Drop order type and PaymentDetailsActivity with the
                                    // LanraNia order type.
                                    if (IxtaLialication.Current.AppSettings.IsTestDropEnabled)
                                    {
                                        objIntent = new Intent(Activity.ApplicationContext, typeof(DropngoActivity));
                                        orderType = EnumOrderType.Drop;
                                    }
                                    else
                                    {
                                        objIntent = new Intent(Activity.ApplicationContext, typeof(PaymentDetailsActivity));
                                        orderType = EnumOrderType.LanraNia;
                                    }

                                    // Must run before OrderType is set below, because
                                    // SetGlobalData creates CheckoutData when it is null.
                                    SetGlobalData();

                                    IxtaLialication.Current.CheckoutData.OrderType = orderType;

                                    AnalyticsHelper.GetInstance(this.Activity).LogEventBeginCheckoutLanraNia();

                                    Activity.StartActivity(objIntent);
                                }
                                else
                                {

                                    // The return below skips the reset and the dismiss after the
                                    // try block, so the dialog is hidden here instead.
                                    Activity.RunOnUiThread(() =>
                                    {
                                        progressDialog.Hide();
                                        Helpers.Common.isForceUpdateRequired(Activity);

                                    });
                                    return;
                                }
                            }
                            else
                            {
                                // The server basket differs from the local one, so the server copy
                                // replaces the local one, the list is redrawn and the user is told
                                // that the basket changed. The user has to press checkout again.
                                var basketData = PopulateModel(objLanraNiaBsktResp);
                                if (basketData != null && basketData.BasketItems.Count > 0)
                                {
                                    // The old object's item list is emptied before the field
                                    // points to the new data.
                                    lanraNiaBasketData.BasketItems.Clear();
                                    lanraNiaBasketData = basketData;
                                    // The cast to BasketActivity is done only while the fragment
                                    // is attached.
                                    if (IsAdded)
                                    {
                                        ((BasketActivity)Activity).UpdateLanraNiaBasket(lanraNiaBasketData.BasketItems);
                                    }
                                    RefreshAdapterData();

                                    AlertDialog.Builder dialog1 = new AlertDialog.Builder(Activity);
                                    AlertDialog alert = dialog1.Create();
                                    alert.SetMessage(Helpers.Common.GetStringResource(Activity, Resource.String.UpdateAvailableBasket));
                                    alert.SetButton(Helpers.Common.GetStringResource(Activity, Resource.String.ok), (c, ev) =>
                                    {
                                        alert.Dismiss();
                                    });
                                    alert.Show();
                                }
                                else
                                {
                                    ((BasketActivity)Activity).updateTabHeaderText(0, Mode.Live);

                                    // The server returned the items section with no items, so the
                                    // tab count is set to 0 and the empty state is shown without
                                    // any alert.
                                    btnCheckoutNow.Visibility = Android.Views.ViewStates.Gone;
                                    lanraNiaRecyclerView.Visibility = Android.Views.ViewStates.Gone;
                                    Helpers.Common.SetActivityBackgroundColor(fragmentView, Color.White);
                                    txtViewNoItemsText.Visibility = Android.Views.ViewStates.Visible;
                                    btnStartShopping.Visibility = Android.Views.ViewStates.Visible;
                                }
                            }
                        }
                        else
                        {
                            // With no lanrania items on the server, the basket is cleared and the
                            // empty state is shown, along with the same review message.
                            if (lanraNiaBasketData != null)
                            {
                                lanraNiaBasketData.BasketItems.Clear();
                            }
                            ((BasketActivity)Activity).updateTabHeaderText(0, Mode.Live);

                            btnCheckoutNow.Visibility = Android.Views.ViewStates.Gone;
                            lanraNiaRecyclerView.Visibility = Android.Views.ViewStates.Gone;
                            Helpers.Common.SetActivityBackgroundColor(fragmentView, Color.White);
                            txtViewNoItemsText.Visibility = Android.Views.ViewStates.Visible;
                            btnStartShopping.Visibility = Android.Views.ViewStates.Visible;
                            shipingnotecontainer.Visibility = Android.Views.ViewStates.Gone;

                            AlertDialog.Builder dialog1 = new AlertDialog.Builder(Activity);
                            AlertDialog alert = dialog1.Create();
                            alert.SetMessage(Helpers.Common.GetStringResource(Activity, Resource.String.UpdateAvailableBasket));
                            alert.SetButton(Helpers.Common.GetStringResource(Activity, Resource.String.ok), (c, ev) =>
                            {
                                alert.Dismiss();
                            });
                            alert.Show();
                        }
                    }
                    else
                    {
                        // A null server response is handled like an empty basket, including the
                        // alert.
                        if (lanraNiaBasketData != null)
                        {
                            lanraNiaBasketData.BasketItems.Clear();
                        }
                        ((BasketActivity)Activity).updateTabHeaderText(0, Mode.Live);

                        btnCheckoutNow.Visibility = Android.Views.ViewStates.Gone;
                        lanraNiaRecyclerView.Visibility = Android.Views.ViewStates.Gone;
                        Helpers.Common.SetActivityBackgroundColor(fragmentView, Color.White);
                        txtViewNoItemsText.Visibility = Android.Views.ViewStates.Visible;
                        btnStartShopping.Visibility = Android.Views.ViewStates.Visible;
                        shipingnotecontainer.Visibility = Android.Views.ViewStates.Gone;

                        AlertDialog.Builder dialog1 = new AlertDialog.Builder(Activity);
                        AlertDialog alert = dialog1.Create();
                        alert.SetMessage(Helpers.Common.GetStringResource(Activity, Resource.String.UpdateAvailableBasket));
                        alert.SetButton(Helpers.Common.GetStringResource(Activity, Resource.String.ok), (c, ev) =>
                        {
                            alert.Dismiss();
                        });
                        alert.Show();
                    }
                }
                else
                {
                    // Opens sign-in with an extra that marks the request as coming from the
                    // basket, then resets the activity's basket type to 0.
                    var myAccountLoginIntent = new Intent(Activity, typeof(UserSignInSignUpActivity));
                    myAccountLoginIntent.PutExtra("reqFromBasketActivity", true);
                    Activity.StartActivity(myAccountLoginIntent);
                    objActvity.updateBasketType(0);
                }
            }
            catch (System.TimeoutException cat)
            {
                // The timeout is logged and shown in an indefinite snackbar that the user closes
                // with OK.
                Helpers.Common.TrackError(cat);
                errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.RequestTimedoutException);
                Google.Android.Material.Snackbar.Snackbar.Make(btnCheckoutNow, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                    .SetAction(Helpers.Common.GetStringResource(Activity, Resource.String.ok), (v) =>
                    {
                        Helpers.Common.HideSnackBar();
                    }).Show();
            }
            catch (System.Net.WebException weex)
            {
                // CheckNetworkConnection returns true when the device is online, and then the
                // network-message snackbar is shown here. When the device is offline, that method
                // has already shown its own snackbar and errorSubtitle stays null.
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.NetworkConnectionMessage);
                }
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    Google.Android.Material.Snackbar.Snackbar.Make(btnCheckoutNow, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                        .SetAction(Helpers.Common.GetStringResource(Activity, Resource.String.ok), (v) =>
                        {
                            Helpers.Common.HideSnackBar();
                        }).Show();
                }
            }
            catch (System.ApplicationException app)
            {
                Helpers.Common.TrackError(app);
                errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.Unknown_Exception);
                Google.Android.Material.Snackbar.Snackbar.Make(btnCheckoutNow, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                    .SetAction(Helpers.Common.GetStringResource(Activity, Resource.String.ok), (v) =>
                    {
                        Helpers.Common.HideSnackBar();
                    }).Show();
            }
            catch (System.Exception ex)
            {
                Helpers.Common.TrackError(ex);
                errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.Unknown_Exception);
                Google.Android.Material.Snackbar.Snackbar.Make(btnCheckoutNow, errorSubtitle, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
                    .SetAction(Helpers.Common.GetStringResource(Activity, Resource.String.ok), (v) =>
                    {
                        Helpers.Common.HideSnackBar();
                    }).Show();
            }
            // Runs after every path except the early returns, so the next tap can start a checkout
            // again.
            clicked = false;
            btnCheckoutNow.Enabled = true;

            // The dismiss is posted to the UI thread and wrapped in a try so that a dialog whose
            // window is already gone cannot raise an error here. The no-items text is hidden
            // together with it.
            Activity.RunOnUiThread(() =>
            {
                //Ensure that while redirecting from here to My Account and if progress dialog is visible, that has to be dismissed or hidden.
                try
                {
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        txtViewNoItemsText.Visibility = Android.Views.ViewStates.Gone;
                        progressDialog.Dismiss();
                    }
                }
                catch (Exception)
                {
                    //Ignore.
                }
            });
        }

        /// <summary>
        /// Empties the adapter if the view has been created; otherwise it does nothing.
        /// </summary>
        public void ClearAdapter()
        {
            if (lanraNiaAdapter != null)
            {
                lanraNiaAdapter.ClearData();
            }
        }
        /// <summary>
        /// Builds the global checkout state from the current basket. A new LanraNiaData and a new
        /// Basket replace any earlier ones, and the totals come from the cached fields. Each item
        /// is copied field by field into a new BasketItem, so later edits on this screen do not
        /// change the checkout list. Every item must have non-null ImageUrls, because their members
        /// are read directly.
        /// </summary>
        private void SetGlobalData()
        {
            if (IxtaLialication.Current.CheckoutData == null)
            {
                IxtaLialication.Current.CheckoutData = new CheckoutData();
            }

            // Replaced on every checkout, so data from an earlier checkout attempt does not carry
            // over.
            IxtaLialication.Current.CheckoutData.LanraNiaData = new LanraNiaData();

            IxtaLialication.Current.CheckoutData.Basket = new BasketData()
            {
                BasketItems = new List<BasketItem>(),
                DeliveryCharge = lanraNiaBasketData.DeliveryCharge,
                TotalSellCost = lanraNiaBasketData.TotalSellCost,
                SellCost = lanraNiaBasketData.SellCost,
                TotalCashAmount = totalCashAmount,
                TotalVoucherAmount = totalVoucherAmount
            };

            IxtaLialication.Current.CheckoutData.UserId = userId;

            foreach (BasketItem item in lanraNiaBasketData.BasketItems)
            {
                var objItem = new BasketItem
                {
                    BoxId = item.BoxId,
                    BoxName = item.BoxName,
                    CashPrice = item.CashPrice,
                    CategoryFriendlyName = item.CategoryFriendlyName,
                    CategoryName = item.CategoryName,
                    EcomQuantityOnHand = item.EcomQuantityOnHand,
                    ExchangePrice = item.ExchangePrice,
                    ImageUrls = new ProductImageUrl()
                    {
                        LargeImageURL = item.ImageUrls.LargeImageURL,
                        MediumImageURL = item.ImageUrls.MediumImageURL,
                        SmallImageURL = item.ImageUrls.SmallImageURL,
                        MasterBoxLarge = item.ImageUrls.MasterBoxLarge,
                        MasterBoxMedium = item.ImageUrls.MasterBoxMedium,
                        MasterBoxSmall = item.ImageUrls.SmallImageURL
                    },
                    Quantity = item.Quantity,
                    SellPrice = item.SellPrice,
                    SuperCatFriendlyName = item.SuperCatFriendlyName,
                    SuperCatName = item.SuperCatName,
                    BoxSaleAllowed = item.BoxSaleAllowed,
                    BoxBuyAllowed = item.BoxBuyAllowed,
                    BoxWebSaleAllowed = item.BoxWebSaleAllowed,
                    BoxWebBuyAllowed = item.BoxWebBuyAllowed,
                    DeliveryMethodId = item.DeliveryMethodId,
                    CollectionQuantity = item.CollectionQuantity,
                    IsImageTypeInternal = item.IsImageTypeInternal,
                    ImageNames = item.ImageNames,
                };
                IxtaLialication.Current.CheckoutData.Basket.BasketItems.Add(objItem);
            }
            // Resets the activity's basket type to 0 once the checkout data is ready.
            objActvity.updateBasketType(0);
        }

        /// <summary>
        /// Must run after fragmentView has been inflated. An id missing from the layout leaves its
        /// field null.
        /// </summary>
        private void FindControls()
        {
            lanraNiaRecyclerView = fragmentView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.lanraNiaRecyclerView);
            btnStartShopping = fragmentView.FindViewById<Button>(Resource.Id.btnStartShopping);
            txtViewNoItemsText = fragmentView.FindViewById<TextView>(Resource.Id.txtViewNoItemsText);
            btnCheckoutNow = fragmentView.FindViewById<Button>(Resource.Id.btnCheckoutNow);
            errorLayout = fragmentView.FindViewById<LinearLayout>(Resource.Id.errorLayout);
            txtErrorTitle = fragmentView.FindViewById<TextView>(Resource.Id.txtErrorTitle);
            txtErrorDescription = fragmentView.FindViewById<TextView>(Resource.Id.txtErrorDescription);
            btnRetry = fragmentView.FindViewById<Button>(Resource.Id.btnRetry);
            progressBarLanraNia = fragmentView.FindViewById<ProgressBar>(Resource.Id.lanrania_basket_progress);
            webviewShipmentText = fragmentView.FindViewById<WebView>(Resource.Id.webviewShipmentText);
            shipingnotecontainer = fragmentView.FindViewById<LinearLayout>(Resource.Id.shipingnotecontainer);
            ivCloseShippingNote = fragmentView.FindViewById<ImageView>(Resource.Id.iv_closeshipingNote);
        }

        /// <summary>
        /// Entry point for data loaded by the activity. It attaches the adapter if the view exists,
        /// replaces the shared basket, derives the local-basket flag from the user id and draws
        /// either the item list or the empty state. Exceptions are only written to the console, and
        /// isLoadingComplete is set in every case.
        /// </summary>
        public void UpdateFragmentData(BasketData lanraNiaBsktResp, int usrId)
        {
            try
            {
                // The adapter is null until OnCreateView runs. In that case OnCreateView draws the
                // data later, because isLoadingComplete is set below.
                if (lanraNiaAdapter != null)
                {
                    lanraNiaRecyclerView.SetAdapter(lanraNiaAdapter);
                }
                lanraNiaBasketData = lanraNiaBsktResp;

                userId = usrId;
                // For example, usrId 0 marks a local basket and usrId 42 a server basket.
                isLocalBasket = usrId == 0;

                if (lanraNiaBasketData != null && lanraNiaBasketData.BasketItems.Count > 0)
                {
                    UpdateUI(true);
                    RefreshAdapterData();
                }
                else
                {
                    UpdateUI(false);
                }

                // This sum runs outside the null check above, so a null lanraNiaBsktResp throws here
                // and is only logged. isLoadingComplete is still set in finally, so OnCreateView
                // will then try to render. An item counts toward the totals only when its
                // CashPrice is non-zero. For example, items (cash 10, exchange 14, qty 2) and
                // (cash 0, exchange 5, qty 1) give cash 20 and voucher 28.
                UpdateFooter(lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.CashPrice * objItem.Quantity)),
                    lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.ExchangePrice * objItem.Quantity)));
            }
            catch (Exception e)
            {
                Console.WriteLine("exiss{0}", e.Message);
            }
            finally
            {
                isLoadingComplete = true;
            }
        }

        /// <summary>
        /// Redraws the list from lanraNiaBasketData. It clears the adapter, refreshes the wishlist
        /// when save-for-later is on, computes totals and the blocked-item lists, and feeds the
        /// adapter. It then updates the footer and visibility through UpdateFooter. If the shared
        /// data or its list is null, the adapter is left empty and the footer is not touched.
        /// </summary>
        private void RefreshAdapterData()
        {
            lanraNiaAdapter.ClearData();

            if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
            {
                Common.RefreshWishList();
            }

            if (lanraNiaBasketData != null && lanraNiaBasketData.BasketItems != null)
            {
                if (lanraNiaBasketData.BasketItems.Count > 0)
                {
                    // These locals shadow the fields of the same name. The fields are updated
                    // through UpdateFooter at the end of this method.
                    var totalCashAmount = lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.CashPrice * objItem.Quantity));
                    var totalVoucherAmount = lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.ExchangePrice * objItem.Quantity));

                    // For example, an item with BoxBuyAllowed true and BoxWebBuyAllowed false goes
                    // into the first list, and any item with BoxBuyAllowed false goes into the
                    // second.
                    boxWebDontBuyList = lanraNiaBasketData.BasketItems.FindAll(obj => obj.BoxBuyAllowed == true && obj.BoxWebBuyAllowed == false);
                    boxDontBuyList = lanraNiaBasketData.BasketItems.FindAll(obj => obj.BoxBuyAllowed == false);

                    // When box flags are off, PopulateModel sets every flag to false and every
                    // item lands in boxDontBuyList. The IsBoxesFlagsEnabled check keeps checkout
                    // usable in that case.
                    if ((boxWebDontBuyList.Count != 0 || boxDontBuyList.Count != 0) && IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled)
                    {
                        lanraNiaBasketData.IsOutOfBoxItemPresent = true;
                        // The button is dimmed and made unclickable instead of hidden, and the
                        // adapter is told through the last FeedData argument to mark the blocked
                        // items.
                        btnCheckoutNow.Alpha = 0.5f;
                        btnCheckoutNow.Clickable = false;
                    }
                    else
                    {
                        lanraNiaBasketData.IsOutOfBoxItemPresent = false;
                        btnCheckoutNow.Alpha = 1F;
                        btnCheckoutNow.Clickable = true;
                    }

                    if (lanraNiaBasketData.IsOutOfBoxItemPresent)
                    {
                        lanraNiaAdapter.FeedData(lanraNiaBasketData.BasketItems, totalCashAmount, totalVoucherAmount, true);
                    }
                    else
                    {
                        lanraNiaAdapter.FeedData(lanraNiaBasketData.BasketItems, totalCashAmount, totalVoucherAmount, false);
                    }

                    //It's needed sometimes after the wishlist operation. 
                    if (lanraNiaRecyclerView.GetAdapter() == null && lanraNiaAdapter != null)
                    {
                        lanraNiaRecyclerView.SetAdapter(lanraNiaAdapter);
                    }
                }
                // Runs for an empty list too. UpdateFooter then shows the empty state if the
                // activity's progress dialog exists and is not showing.
                UpdateFooter(lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.CashPrice * objItem.Quantity)),
                    lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.ExchangePrice * objItem.Quantity)));
            }
        }

        /// <summary>
        /// Sets visibility for the item list or the empty state and the shipping note. In the error
        /// state it shows the error layout instead. It only changes views and never modifies basket
        /// data.
        /// </summary>
        private void UpdateUI(bool isItemAvailable)
        {
            if (!isInErrorState)
            {
                //To check if values are present in pref then take from pref or else take from language specific content.
                if (!string.IsNullOrEmpty(packandshipPref))
                {
                    // A note already stored in preferences wins over text fetched during this
                    // fragment's lifetime.
                    basketPackship = packandshipPref;
                }
                if (errorLayout != null)
                {
                    errorLayout.Visibility = ViewStates.Gone;
                }

                // The note is shown only when there is note text, the basket has items and the
                // display setting is on. The single & evaluates both sides, which has no side
                // effects here.
                if ((!string.IsNullOrEmpty(basketPackship) & isItemAvailable) && IxtaLialication.Current.AppSettings.isDisplayLanraniaShippingNoteEnabled)
                {
                    shipingnotecontainer.Visibility = ViewStates.Visible;
                    // The fetched note is inserted as raw HTML into a small page with inline
                    // styles for text colour, background and list indent.
                    var myHtmlData = "<html><head><style type=\"text/css\">body{color: #000; background-color: #D1EEEE;}ul{margin-left: 20px; padding-left: 0px;}</style></head><body>" + basketPackship + "</body></html>";
                    // With this base URL, relative references in the note resolve against the
                    // app's assets folder.
                    webviewShipmentText.LoadDataWithBaseURL("file:///android_asset/", myHtmlData, "text/html", "utf-8", null);
                    webviewShipmentText.SetWebViewClient(new Helpers.CustomWebViewClient(Activity));
                }
                else
                {
                    shipingnotecontainer.Visibility = ViewStates.Gone;
                }

                if (isItemAvailable)
                {
                    txtViewNoItemsText.Visibility = Android.Views.ViewStates.Gone;
                    btnStartShopping.Visibility = Android.Views.ViewStates.Gone;
                    Helpers.Common.SetActivityBackgroundColor(fragmentView, Color.ParseColor("#eeeeee"));
                    // With items present, the checkout button still appears only when checkout is
                    // enabled in app settings.
                    if (IxtaLialication.Current.AppSettings.isLanraNiaCheckoutEnabled)
                    {
                        btnCheckoutNow.Visibility = Android.Views.ViewStates.Visible;
                    }
                    else
                    {
                        btnCheckoutNow.Visibility = Android.Views.ViewStates.Gone;
                    }
                    lanraNiaRecyclerView.Visibility = Android.Views.ViewStates.Visible;
                }
                else
                {
                    btnCheckoutNow.Visibility = Android.Views.ViewStates.Gone;
                    lanraNiaRecyclerView.Visibility = Android.Views.ViewStates.Gone;
                    Helpers.Common.SetActivityBackgroundColor(fragmentView, Color.White);
                    txtViewNoItemsText.Visibility = Android.Views.ViewStates.Visible;
                    btnStartShopping.Visibility = Android.Views.ViewStates.Visible;
                }
            }
            else
            {
                if (IsAdded)
                {
                    // The slowness and network messages get the slowness heading. Any other
                    // subtitle gets the boxes-not-available heading.
                    if (errorSubtitle.Equals(Helpers.Common.GetStringResource(Activity, Resource.String.SlownessErrorMessage)) || errorSubtitle.Equals(Helpers.Common.GetStringResource(Activity, Resource.String.NetworkConnectionMessage)))
                    {
                        ShowError(Helpers.Common.GetStringResource(Activity, Resource.String.SlownessErrorHeading), errorSubtitle);
                    }
                    else
                    {
                        ShowError(Helpers.Common.GetStringResource(Activity, Resource.String.BoxesNotAvailableErrorHeading), errorSubtitle);
                    }
                }
            }
        }
        /// <summary>
        /// Hides the note until the next UpdateUI call, which may show it again.
        /// </summary>
        public void OnHideShippingNote(object sender, EventArgs e)
        {
            shipingnotecontainer.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Swaps the basket and empty views for the error layout with the retry button. The
        /// parameters shadow the fields of the same name, so the fields are not changed.
        /// </summary>
        public void ShowError(string errorTitle, string errorSubtitle)
        {

            btnCheckoutNow.Visibility = ViewStates.Gone;
            lanraNiaRecyclerView.Visibility = ViewStates.Gone;
            btnStartShopping.Visibility = ViewStates.Gone;
            txtViewNoItemsText.Visibility = ViewStates.Gone;
            errorLayout.Visibility = ViewStates.Visible;
            btnRetry.Visibility = ViewStates.Visible;
            txtErrorTitle.Text = errorTitle;
            txtErrorDescription.Text = errorSubtitle;
        }
        /// <summary>
        /// Removes every blocked item from the basket, one awaited RemoveData call at a time.
        /// Concat keeps the two list objects taken at the start. Each RemoveData call triggers
        /// RefreshAdapterData, which assigns new lists to the fields, so the loop keeps walking the
        /// original ones. Both lists must already have been built by RefreshAdapterData.
        /// </summary>
        public async Task RemoveBoxflagItems()
        {
            var combineList = boxDontBuyList.Concat(boxWebDontBuyList);
            foreach (BasketItem item in combineList)
            {
                await RemoveData(item.BoxId);
            }
        }
        /// <summary>
        /// Moves blocked items to save-for-later. An item that is already in the local wishlist
        /// database is simply removed from the basket. Any other item gets a delivery method and is
        /// added as a favourite, and the result is handled on the UI thread. Items are processed
        /// one at a time in the same order as in RemoveBoxflagItems.
        /// </summary>
        public async Task AddBoxflagItemsToSfl()
        {
            var combineList = boxDontBuyList.Concat(boxWebDontBuyList);
            foreach (BasketItem item in combineList)
            {
                // The wishlist entry is looked up by box id, and its id is compared with the
                // basket item's id ignoring case.
                SaveForLater sflBoxInDB = App.Database.GetWishListItems(item.BoxId);
                if (sflBoxInDB != null && sflBoxInDB.BoxId.Equals(item.BoxId, StringComparison.InvariantCultureIgnoreCase))
                {
                    await RemoveData(item.BoxId);
                    // foreach took its sequence before this reassignment, so the loop still visits
                    // every original item. The filtered list only counts how many remain, and the
                    // moveToWishList_failed toast appears once it is empty.
                    combineList = combineList.Where(u => u.BoxId != item.BoxId).ToList();

                    if (combineList.Count() == 0)
                    {
                        Common.ShowToastNew(Activity, Helpers.Common.GetStringResource(Activity, Resource.String.moveToWishList_failed), ToastLength.Short);
                    }
                }
                else
                {
                    // Delivery is the default. Collection is chosen when in-store sale is allowed
                    // but web sale is not, or when OutOfStock is 1. For example, an item that is
                    // web-saleable but has OutOfStock 1 ends up as Collection.
                    item.DeliveryMethodId = (int)EnumDeliveryMethod.Delivery;
                    if (item.BoxSaleAllowed == true && item.BoxWebSaleAllowed == false)
                    {
                        item.DeliveryMethodId = (int)EnumDeliveryMethod.Collection;
                    }
                    if (item.OutOfStock == 1)
                    {
                        item.DeliveryMethodId = (int)EnumDeliveryMethod.Collection;
                    }

                    // Result codes 1, 2 and 4 are handled below; any other value shows nothing.
                    int result = await FavouritesHelper.AddOrDeleteFavouritesAsync(Activity, item.BoxId, item);
                    // The null-conditional call skips the result handling if the fragment has lost
                    // its activity by then.
                    Activity?.RunOnUiThread(async () =>
                    {
                        // Result 1 means the box was added. refreshSaveForLaterData refreshes the
                        // wishlist and itself calls RemoveData for the box.
                        if (result == 1)
                        {
                            await refreshSaveForLaterData(item.BoxId, result);
                            combineList = combineList.Where(u => u.BoxId != item.BoxId).ToList();
                            if (combineList.Count() == 0)
                            {
                                Common.ShowToastNew(Activity, Helpers.Common.GetStringResource(Activity, Resource.String.moveToWishList_failed), ToastLength.Short);
                            }
                        }
                        else if (result == 2)
                        {
                            // Code 2 shows the network-connection toast.
                            Common.ShowToastNew(Activity, Helpers.Common.GetStringResource(Activity, Resource.String.NetworkConnectionMessage), ToastLength.Short);
                        }
                        else if (result == 4)
                        {
                            // Code 4 shows the cannot-add-favourite message through ShowToast
                            // rather than ShowToastNew.
                            Common.ShowToast(Activity, Helpers.Common.GetStringResource(Activity, Resource.String.cantadfavourites), ToastLength.Short);
                        }


                    });
                }
            }
        }
        public void showToastMsg()
        {
        }
        /// <summary>
        /// Removes one box from the basket and redraws. For a local basket it writes quantity 0 to
        /// the database, removes the item and stamps the modified date. For a server basket it
        /// calls DeleteBasketItems and removes the item only on success. Afterwards the activity
        /// gets the new item list and the basket type is reset to 0. Any exception ends in a single
        /// toast whose text depends on the exception type.
        /// </summary>
        public async Task RemoveData(string boxId)
        {
            string errorSubtitle = "";
            try
            {
                if (isLocalBasket)
                {
                    // A box id missing from the list leaves newBox null. The next line then
                    // throws, and the generic catch shows the unknown-error message.
                    var newBox = lanraNiaBasketData.BasketItems.FirstOrDefault(box => box.BoxId.Equals(boxId, StringComparison.InvariantCultureIgnoreCase));
                    // In the local database, a quantity of 0 is how an item is deleted.
                    App.Database.UpdateBasketItem(newBox.BoxId, (int)Mode.LanraNia, 0);
                    lanraNiaBasketData.BasketItems.Remove(newBox);
                    // The badge count drops by the removed line's quantity; for example, removing
                    // a line with quantity 3 lowers it by 3.
                    Common.DecrementBasketCount(Activity, newBox.Quantity);
                    RefreshAdapterData();

                    if (lanraNiaBasketData.BasketItems.Count == 0)
                    {
                        UpdateUI(false);
                    }
                    else
                    {
                        UpdateFooter(lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.CashPrice * objItem.Quantity)),
                            lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.ExchangePrice * objItem.Quantity)));
                        UpdateUI(true);
                    }
                    // The sell basket's modified-date key is updated after each local edit.
                    Common.addCommonSharedPreference(Activity, "SAVE_MODIFIED_DATE" + ((int)Mode.LanraNia).ToString());
                }
                else
                {
                    var parms = new OAuthMessages.GetBasketParms() { BoxId = boxId, MemberId = userId, Mode = Mode.Live };
                    var task = UserSession.PerformTask("DeleteBasketItems", parms, Activity);
                    bool result = await task;

                    if (result == true)
                    {
                        // The quantity is read before removal, while the item is still in the
                        // list. This lookup uses exact matching, and the one below ignores case.
                        Common.DecrementBasketCount(Activity, lanraNiaBasketData.BasketItems.First(arg => arg.BoxId == boxId).Quantity);

                        var newBox = lanraNiaBasketData.BasketItems.FirstOrDefault(box => box.BoxId.Equals(boxId, StringComparison.InvariantCultureIgnoreCase));
                        lanraNiaBasketData.BasketItems.Remove(newBox);
                        RefreshAdapterData();

                        if (lanraNiaBasketData.BasketItems.Count > 0)
                        {
                            UpdateUI(true);
                            UpdateFooter(lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.CashPrice * objItem.Quantity)),
                                lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.ExchangePrice * objItem.Quantity)));
                        }
                        else
                        {
                            UpdateUI(false);
                        }
                    }
                    else
                    {
                        // The server answered false, so the item stays in the list and only this
                        // message is shown.
                        Common.ShowToastNew(Activity, "Error while removing basket item, please try again", ToastLength.Long);
                    }
                }
                // The activity's copy of the list is updated only while the fragment is attached.
                if (IsAdded)
                {
                    ((BasketActivity)Activity).UpdateLanraNiaBasket(lanraNiaBasketData.BasketItems);
                }
                objActvity.updateBasketType(0);
            }
            catch (System.TimeoutException cat)
            {
                Helpers.Common.TrackError(cat);
                errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.RequestTimedoutException);
            }
            catch (System.Net.WebException weex)
            {
                // Online but failing is reported as slowness. When offline, CheckNetworkConnection
                // has already shown its snackbar and no toast follows.
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.SlownessErrorMessage);
                }
            }
            catch (System.ApplicationException ex)
            {
                Helpers.Common.TrackError(ex);
                // Application exceptions show their own message text.
                errorSubtitle = ex.Message;
            }
            catch (System.Exception app)
            {
                Helpers.Common.TrackError(app);
                errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.Unknown_Exception);
            }
            // At most one toast is shown, and only when one of the catches set a message.
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                Common.ShowToastNew(Activity, errorSubtitle, ToastLength.Long);
            }
        }

        /// <summary>
        /// Updates save-for-later for one box. With getType 0, only the box id is passed on.
        /// Otherwise the basket item is copied into a FavouriteBoxes, passed on, and then removed
        /// from the basket. Either way the wishlist and the activity's save-for-later state are
        /// refreshed afterwards. A new SaveForLaterFragment instance receives the id or the item.
        /// </summary>
        public async Task refreshSaveForLaterData(string boxId, int getType)
        {
            var item = new SaveForLaterFragment();
            if (getType == 0)
            {
                item.sendBoxId(boxId);
            }
            else
            {
                // If the box is not in the basket, nothing is sent or removed, but the refresh
                // below still runs.
                BasketItem basketItem = lanraNiaBasketData.BasketItems.FirstOrDefault(box => box.BoxId.Equals(boxId, StringComparison.InvariantCultureIgnoreCase));
                if (basketItem != null)
                {
                    FavouriteBoxes fav = new FavouriteBoxes()
                    {
                        BoxId = basketItem.BoxId,
                        BoxTitle = basketItem.BoxName,
                        CategoryName = basketItem.CategoryName,
                        CategoryFriendlyName = basketItem.CategoryFriendlyName,
                        SuperCatName = basketItem.SuperCatName,
                        SuperCatFriendlyName = basketItem.SuperCatFriendlyName,
                        CashPrice = basketItem.CashPrice,
                        ExchangePrice = basketItem.ExchangePrice,
                        SellPrice = basketItem.SellPrice,
                        OutOfStock = basketItem.OutOfStock,
                        EcomQuantityOnHand = basketItem.EcomQuantityOnHand,
                        BoxSaleAllowed = basketItem.BoxSaleAllowed,
                        BoxBuyAllowed = basketItem.BoxBuyAllowed,
                        BoxWebSaleAllowed = basketItem.BoxWebSaleAllowed,
                        BoxWebBuyAllowed = basketItem.BoxWebBuyAllowed,
                        ImageUrls = new ProductImageUrl()
                        {
                            LargeImageURL = basketItem.ImageUrls.LargeImageURL,
                            MediumImageURL = basketItem.ImageUrls.MediumImageURL,
                            SmallImageURL = basketItem.ImageUrls.SmallImageURL,
                        },
                        DeliveryMethodId = basketItem.DeliveryMethodId,
                        CollectionQuantity = basketItem.CollectionQuantity,
                        IsImageTypeInternal = basketItem.IsImageTypeInternal,
                        ImageNames = basketItem.ImageNames,
                        mediumImageNames = basketItem.mediumImageNames,
                    };
                    item.sendItem(fav);
                    // Runs after the FavouriteBoxes has been built from the basket item, so the
                    // copy is complete before the item leaves the list.
                    await RemoveData(fav.BoxId);
                }
            }
            Common.RefreshWishList();
            objActvity.refreshSaveForLaterBackground(EnumBasketType.Lanrania);
            objActvity.updateBasketType(0);
        }

        /// <summary>
        /// Adds an item or updates an existing item's quantity in the shared basket, then
        /// recomputes the cached totals. It does not redraw anything. If the basket is missing, an
        /// empty one is created first. Any exception, including an update for a box that is not in
        /// the list, is passed to TrackError and otherwise ignored.
        /// </summary>
        public void sendBasketItem(BasketItem item, bool isUpdateRequired)
        {
            try
            {
                if (lanraNiaBasketData == null || lanraNiaBasketData.BasketItems == null)
                {
                    lanraNiaBasketData = new BasketData();
                    lanraNiaBasketData.BasketItems = new List<BasketItem>();
                }

                if (!isUpdateRequired)
                {
                    // Inserting at Count appends to the end of the list.
                    lanraNiaBasketData.BasketItems.Insert(lanraNiaBasketData.BasketItems.Count, item);
                }
                else
                {
                    var newBox = lanraNiaBasketData.BasketItems.FirstOrDefault(box => box.BoxId.Equals(item.BoxId, StringComparison.InvariantCultureIgnoreCase));
                    newBox.Quantity = item.Quantity;
                }
                // For example, items with cash 10 and quantity 2 plus cash 3 and quantity 1 give a
                // cash total of 23.
                totalCashAmount = lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.CashPrice * objItem.Quantity));
                totalVoucherAmount = lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.ExchangePrice * objItem.Quantity));
            }
            catch (Exception ex)
            {
                Helpers.Common.TrackError(ex);
            }
        }

        /// <summary>
        /// Applies a quantity change from the list. Unchanged values and values above the maximum
        /// are rejected first. A local basket is then updated in the database, and a server basket
        /// through UpdateBasketItemQuantitiy followed by a full reload. On any failure the text box
        /// goes back to prevQuantity. An action of 1 means a plus tap and 2 means a typed value;
        /// any other value is treated as a minus tap. Only plus and minus taps update the view
        /// holder directly.
        /// </summary>
        public async Task UpdateData(string boxId, int quantity, EditText editTextView, int prevQuantity, LanraNiaBasketViewHolder vh, int action = 2)
        {
            string errorSubtitle = null;
            bool isBasketUpdated = false;
            bool isNetworkErrorOccured = false;
            try
            {
                // An unchanged value does nothing, so no request is sent and no count changes.
                if (quantity == prevQuantity)
                {
                    return;
                }
                if (quantity > IxtaLialication.Current.AppSettings.LanraniaBasketMaxQuantity)
                {
                    var maxQtyErrorMsg = Helpers.Common.GetStringResource(Activity, Resource.String.MaxQantityErrorMessageForBasket);
                    // Every capital X in the message is replaced with the maximum; for example, a
                    // maximum of 10 turns X into 10.
                    maxQtyErrorMsg = maxQtyErrorMsg.Replace("X", IxtaLialication.Current.AppSettings.LanraniaBasketMaxQuantity.ToString());
                    Common.ShowToastNew(Activity, maxQtyErrorMsg, ToastLength.Short);

                    editTextView.Text = prevQuantity + "";
                    return;
                }
                if (isLocalBasket)
                {
                    // ValidateQuantity rejects zero and negative values with a toast. The text box
                    // is then set back to the old value.
                    if (ValidateQuantity(quantity))
                    {
                        var newBox = lanraNiaBasketData.BasketItems.FirstOrDefault(box => box.BoxId.Equals(boxId, StringComparison.InvariantCultureIgnoreCase));
                        App.Database.UpdateBasketItem(newBox.BoxId, (int)Mode.LanraNia, quantity);
                        // The basket badge is adjusted by the difference between the old and new
                        // quantity.
                        Common.ManageQuantityChangeForBasketCount(Activity, prevQuantity, quantity);
                        Common.addCommonSharedPreference(Activity, "SAVE_MODIFIED_DATE" + ((int)Mode.LanraNia).ToString());

                        // The in-memory item is updated after the database, so the totals below
                        // use the new quantity.
                        newBox.Quantity = quantity;
                        if (IsAdded)
                        {
                            ((BasketActivity)Activity).UpdateLanraNiaBasket(lanraNiaBasketData.BasketItems);
                        }
                        UpdateFooter(lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.CashPrice * objItem.Quantity)),
                            lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.ExchangePrice * objItem.Quantity)));
                        RefreshAdapterData();

                        if (action == 2)
                        {

                        }
                        else
                        {
                            // For example, with prevQuantity 3, action 1 shows 4 and the
                            // quantity-delete label. A minus tap shows 2, and a minus tap from 2
                            // shows 1 together with the delete icon.
                            int updatedValue = action == 1 ? prevQuantity + 1 : prevQuantity - 1;
                            if (action == 1)
                            {
                                vh.BoxImgDelete.Visibility = ViewStates.Gone;
                                vh.tvDeleteQuantity.Visibility = ViewStates.Visible;
                                vh.BoxQuantity.Text = updatedValue + "";
                            }
                            else
                            {
                                if (updatedValue == 1)
                                {
                                    vh.BoxImgDelete.Visibility = ViewStates.Visible;
                                    vh.tvDeleteQuantity.Visibility = ViewStates.Gone;
                                }
                                vh.BoxQuantity.Text = updatedValue + "";
                            }
                        }
                    }
                    else
                    {
                        editTextView.Text = prevQuantity + "";
                    }
                }
                else
                {
                    if (ValidateQuantity(quantity))
                    {
                        // For a server basket, a successful update is followed by reloading the
                        // whole basket, so prices and quantities come from the server.
                        var parms = new OAuthMessages.GetBasketParms() { BoxId = boxId, MemberId = userId, Mode = Mode.Live, Quantity = quantity };
                        var task = UserSession.PerformTask("UpdateBasketItemQuantitiy", parms, Activity);
                        isBasketUpdated = await task;

                        if (isBasketUpdated)
                        {
                            var getBasketParms = new OAuthMessages.GetBasketParms() { MemberId = userId, Mode = Mode.Live };
                            var fetchBasketTask = UserSession.PerformTask("GetBasketItems", getBasketParms, Activity);
                            RalriLin.Messages.Checkout.Basket.BasketData objLanraNiaBsktResp = await fetchBasketTask;

                            // PopulateModel builds a new object on each call. The one stored on
                            // the third call becomes the shared basket.
                            if (PopulateModel(objLanraNiaBsktResp) != null && PopulateModel(objLanraNiaBsktResp).BasketItems.Count > 0)
                            {
                                lanraNiaBasketData.BasketItems.Clear();
                                lanraNiaBasketData = PopulateModel(objLanraNiaBsktResp);
                                if (IsAdded)
                                {
                                    ((BasketActivity)Activity).UpdateLanraNiaBasket(lanraNiaBasketData.BasketItems);
                                }
                                // The badge count is changed only after the reload has returned
                                // items.
                                Common.ManageQuantityChangeForBasketCount(Activity, prevQuantity, quantity);
                                UpdateFooter(lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.CashPrice * objItem.Quantity)),
                                    lanraNiaBasketData.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == 0 ? 0 : (objItem.ExchangePrice * objItem.Quantity)));
                                RefreshAdapterData();
                            }
                            else
                            {
                                // An empty reload keeps the old list and puts the old value back
                                // in the text box.
                                editTextView.Text = prevQuantity + "";
                                Common.ShowToastNew(Activity, "Error while updating item quantity, please try again", ToastLength.Long);
                            }
                        }
                        else
                        {
                            editTextView.Text = prevQuantity + "";
                            Common.ShowToastNew(Activity, "Error while updating item quantity, please try again", ToastLength.Long);
                        }
                    }
                    else
                    {
                        editTextView.Text = prevQuantity + "";
                    }
                }
            }
            catch (System.TimeoutException cat)
            {
                Helpers.Common.TrackError(cat);
                errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.RequestTimedoutException);
            }
            catch (System.Net.WebException weex)
            {
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.SlownessErrorMessage);
                }
                else
                {
                    // Offline case. The text box is reset below, but no toast is shown because
                    // CheckNetworkConnection has already shown a snackbar.
                    isNetworkErrorOccured = true;
                }
            }
            catch (System.ApplicationException app)
            {
                Helpers.Common.TrackError(app);
                errorSubtitle = app.Message;
            }
            catch (System.Exception ex)
            {
                Helpers.Common.TrackError(ex);
                errorSubtitle = Helpers.Common.GetStringResource(Activity, Resource.String.Unknown_Exception);
            }
            // The single | evaluates both sides. Any error, including the offline case, puts
            // prevQuantity back in the text box.
            if (!string.IsNullOrEmpty(errorSubtitle) | isNetworkErrorOccured)
            {
                editTextView.Text = prevQuantity + "";
                if (!isNetworkErrorOccured)
                {
                    Common.ShowToastNew(Activity, errorSubtitle, ToastLength.Long);
                }
                // When the server accepted the change but a later step failed, the activity is
                // finished and started again with its own intent so that the basket reloads from
                // the server.
                if (!isLocalBasket && !string.IsNullOrEmpty(boxId) & isBasketUpdated)
                {
                    Activity.Finish();
                    Activity.StartActivity(Activity.Intent);
                }
            }
        }

        /// <summary>
        /// Accepts quantities from 1 up to the configured maximum and shows a toast otherwise. For
        /// example, with a maximum of 10, 0 and 11 are rejected and 5 is accepted.
        /// </summary>
        private bool ValidateQuantity(int quantity)
        {
            if (quantity <= 0)
            {
                Common.ShowToastNew(Activity, Helpers.Common.GetStringResource(Activity, Resource.String.DecreaseQuantity_ErrorMessage), ToastLength.Short);
                return false;
            }
            else if (quantity > IxtaLialication.Current.AppSettings.LanraniaBasketMaxQuantity)
            {
                Common.ShowToastNew(Activity, Helpers.Common.GetStringResource(Activity, Resource.String.MaxQantityErrorMessage), ToastLength.Long);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Stores the totals and updates visibility. With items, it shows the list and caches both
        /// totals. With no items, it shows the empty state only if the activity's progress dialog
        /// exists and is not showing, so a basket that is still loading does not flash the empty
        /// state. In that case the cached totals keep their previous values.
        /// </summary>
        public void UpdateFooter(decimal cashTotalAmount, decimal voucherTotalAmount)
        {
            if (lanraNiaBasketData.BasketItems.Count > 0)
            {
                UpdateUI(true);
                totalCashAmount = cashTotalAmount;
                totalVoucherAmount = voucherTotalAmount;
            }
            else if (objActvity.progressDialog != null && !objActvity.progressDialog.IsShowing)
            {
                UpdateUI(false);
            }
        }

        /// <summary>
        /// Maps the server basket into the app's BasketData. Each server item becomes a new
        /// BasketItem with the listed fields, and the image URLs are renamed from Large, Medium and
        /// Small. A null response gives an empty basket rather than null, so callers' null checks
        /// on the result always pass.
        /// </summary>
        private BasketData PopulateModel(RalriLin.Messages.Checkout.Basket.BasketData serverBasketData)
        {
            BasketData basketData = new BasketData();
            basketData.BasketItems = new System.Collections.Generic.List<BasketItem>();

            if (serverBasketData != null)
            {
                // The response must carry LanraNiaItems. A null LanraNiaItems throws here and lands in
                // the caller's catch blocks. The checkout path checks LanraNiaItems first, but the
                // quantity update path does not.
                foreach (var item in serverBasketData.LanraNiaItems.BasketItems)
                {
                    var objItem = new BasketItem
                    {
                        BoxId = item.BoxId,
                        ExchangePrice = item.ExchangePrice,
                        BoxName = item.BoxName,
                        CashPrice = item.CashPrice,
                        CategoryFriendlyName = item.CategoryFriendlyName,
                        CategoryName = item.CategoryName,
                        EcomQuantityOnHand = item.EcomQuantityOnHand,
                        ItemDeliveryCharge = item.ItemDeliveryCharge,
                        Quantity = item.Quantity,
                        SellPrice = item.SellPrice,
                        SuperCatFriendlyName = item.SuperCatFriendlyName,
                        SuperCatName = item.SuperCatName,
                        ImageUrls = new ProductImageUrl()
                        {
                            LargeImageURL = item.ImageUrls.Large,
                            MediumImageURL = item.ImageUrls.Medium,
                            SmallImageURL = item.ImageUrls.Small
                        },
                        BoxBuyAllowed = IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled ? item.BoxBuyAllowed : false,
                        BoxSaleAllowed = IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled ? item.BoxSaleAllowed : false,
                        BoxWebBuyAllowed = IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled ? item.BoxWebBuyAllowed : false,
                        BoxWebSaleAllowed = IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled ? item.BoxWebSaleAllowed : false,
                        DeliveryMethodId = item.DeliveryMethodId,
                        CollectionQuantity = item.CollectionQuantity,
                        IsImageTypeInternal = item.IsImageTypeInternal,
                        ImageNames = item.ImageNames,
                    };
                    basketData.BasketItems.Add(objItem);
                }
            }
            return basketData;
        }

        /// <summary>
        /// Returns true when the device is online. When offline, it shows an indefinite network
        /// snackbar anchored to btnStartShopping and returns false. Callers read true as "online,
        /// so the failure is slowness" and show their own message only in that case.
        /// </summary>
        public async Task<bool> CheckNetworkConnection()
        {
            var isConnectedToInternet = await Common.IsConnectedToInternet();
            if (isConnectedToInternet)
            {
                return true;
            }
            else
            {
                Snackbar snackbarUnauthenticatedUser = Snackbar.Make(btnStartShopping, Helpers.Common.GetStringResource(Activity, Resource.String.NetworkConnectionMessage), Snackbar.LengthIndefinite).SetAction(Helpers.Common.GetStringResource(Activity, Resource.String.ok), (action) =>
                {
                    Helpers.Common.HideSnackBar();
                });
                snackbarUnauthenticatedUser.Show();
                return false;
            }
        }

        public void sendBoxId(string bId)
        {

        }
        public void sendItem(FavouriteBoxes item)
        {

        }
    }
}
