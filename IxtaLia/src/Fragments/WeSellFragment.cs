/*
 * Runs the basket tab for items the shop sells to the customer. The basket lives in the static
 * weSellBasketData, and the rows behind it are either kept in a local database (user id 0) or on
 * the server through UserSession.PerformTask. UpdateFragmentData takes a freshly loaded basket and
 * user id and may first move collection items that cannot be collected over to delivery.
 * RefreshAdapterData is the hub every change goes through. It recomputes totals, groups rows under
 * Delivery and Collection headers, collects items that block checkout, feeds the adapter, copies
 * the basket into the app-wide CheckoutData through SetGlobalData and then sets the checkout
 * button state. Checkout fetches the server basket again and goes on to payment only if it still
 * matches the local one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities;
using IxtaLia.Adapters;
using IxtaLia.Activities.Checkout;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Commons;
using Google.Android.Material.Snackbar;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using GarvaNo;
using SQLite;
using Android.Graphics;
using Java.IO;
using RalriLin.Entities;
using RalriLin.Helpers.Models;
using RalriLin.Messages.Checkout;
using System.Diagnostics;
using Activity = Android.App.Activity;
using Microsoft.AppCenter.Crashes;
using System.Linq;
using System.IO;
using Android.Content.PM;
using Android.Content;
using GetBasketParms = IxtaLia.Helpers.OAuth.OAuthMessages.GetBasketParms;
using RalriLin.Entities.ClicknCollect;
using static RalriLin.Constants.ErrorReasonCodes;
using System.Runtime.CompilerServices;
using static IxtaLia.Activities.BasketActivity;
using Android.Net;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using AndroidX.ConstraintLayout.Widget;
using Constraints = AndroidX.ConstraintLayout.Widget.ConstraintLayout;
using Android.Text;
using IxtaLia.Helpers.AppAnalytics;
using IxtaLia.Activities.MyAccount;
using Android.Runtime;
using IxtaLia.Helpers.Models;
using RalriLin.EntitiesV1.Settings;
using static RalriLin.Entities.EnumOrderType;
using Java.Security;

namespace IxtaLia.Fragments
{
    /// <summary>
    /// Attached as a BasketActivity.sendBoxIdInterFace, so box and basket-item callbacks can reach
    /// it. sendBoxId and sendItem have empty bodies here, while sendBasketItem changes the basket.
    /// </summary>
    public class WeSellFragment : AndroidX.Fragment.App.Fragment, BasketActivity.sendBoxIdInterFace
    {
        View fragmentView = null;
        Button btnStartShopping;
        Button btnCheckoutNow;
        private Button btnRetry;
        LinearLayout footerView;
        LinearLayout errorLayout;
        TextView txtViewNoItemsText;
        TextView txtErrorTitle;
        TextView txtErrorDescription;
        /// <summary>
        /// Static, so the basket outlives any one fragment instance. OnCreate creates it only when
        /// it is null, and UpdateFragmentData, checkout and UpdateData replace it outright.
        /// </summary>
        public static BasketData weSellBasketData = null;
        TextView txtCnCItemNotAvailableText;

        RecyclerView weSellRecyclerView;

        /// <summary>
        /// Zero means no signed-in member. UpdatestockAllocationdataAsync and UpdateDeliveryData
        /// branch on this value directly, while RemoveData, RemoveCnCData and UpdateData branch on
        /// isLocalBasket, which UpdateFragmentData derives from it.
        /// </summary>
        int userId = 0;
        /// <summary>
        /// Passed to the adapter and to FeedData. It selects the local-database branches of the
        /// edit and remove methods.
        /// </summary>
        bool isLocalBasket = false;
        bool isFragmentVisible = false;
        /// <summary>
        /// Stops a second checkout request while one is in flight. OnResume resets it, and so does
        /// the end of OnCheckoutNowButtonClick.
        /// </summary>
        bool clicked = false;
        /// <summary>
        /// When true, UpdateUI shows the error panel instead of the list or empty state, and
        /// errorSubtitle must then hold a message.
        /// </summary>
        public bool isInErrorState = false;
        /// <summary>
        /// Set in the finally block of UpdateFragmentData. FindControls reads it so that a view
        /// created after the data arrived is drawn straight away.
        /// </summary>
        public bool isLoadingComplete = false;
        /// <summary>
        /// Dereferenced without a null check by the UserVisibleHint setter, Retry, SetGlobalData
        /// and refreshSaveForLaterData, so it must be assigned before any of them runs.
        /// </summary>
        public BasketActivity objActvity = null;
        public static BasketActivity objStaticActvity;
        public WeSellBasketAdapter weSellAdapter;
        string currencySymbol = null;
        /// <summary>
        /// The field errorSubtitle is what UpdateUI reads in the error state. RemoveData,
        /// UpdateData and the checkout handler declare a local of the same name, so their messages
        /// never reach this field.
        /// </summary>
        public string errorTitle, errorSubtitle;
        private Bundle bundle;
        ProgressDialog progressDialog;

        RecyclerView.LayoutManager layoutManager;
        /// <summary>
        /// Starts as the empty list given to both adapters. After that, RefreshAdapterData hands
        /// the adapter new lists through FeedData.
        /// </summary>
        List<BasketItem> weSellBasketItems;
        /// <summary>
        /// The display list: Delivery header and rows first, then the Collection header and rows.
        /// Without click and collect it is the basket list itself. SetGlobalData copies it into the
        /// checkout basket.
        /// </summary>
        List<BasketItem> tempWeSellBasketItems;
        /// <summary>
        /// Built only when box flags are on and click and collect is off. RemoveBoxflagItems and
        /// AddBoxflagItemsToSfl concatenate it with boxDontSellList, so both are null until that
        /// branch has run.
        /// </summary>
        List<BasketItem> boxWebDontSellList;
        List<BasketItem> boxDontSellList;
        /// <summary>
        /// Rows that make checkout unavailable when click and collect is on. RefreshAdapterData
        /// clears and rebuilds it, and the remove and save-for-later methods work through it.
        /// </summary>
        List<BasketItem> boxNotAvailableCnc;
        BasketItem tempheaderItem = null;
        /// <summary>
        /// True only when a Collection row other than a "-3" marker row exists. It drives the
        /// collection confirmation popup, the clearing of store data at checkout and the checkout
        /// button state.
        /// </summary>
        bool isCollectionPresent = false;
        /// <summary>
        /// Created once and kept, so later calls to showClicknCollectConfirmationDialog reuse the
        /// same dialog.
        /// </summary>
        private AlertDialog clicknCollectPopup = null;
        bool isDeliveryNotAvailablePresent = false;

        /// <summary>
        /// Creates the shared lists and a first adapter, and reads the currency symbol once from
        /// the application object.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Only fills in an empty basket. A basket left in the static field by an earlier
            // instance is kept.
            if (weSellBasketData == null)
                weSellBasketData = new BasketData { BasketItems = new List<BasketItem>() };

            weSellBasketItems = new List<BasketItem>();
            tempWeSellBasketItems = new List<BasketItem>();
            boxNotAvailableCnc = new List<BasketItem>();
            // Gives the fragment an adapter from OnCreate on, so the adapter check in the
            // UserVisibleHint setter can pass. OnCreateView later binds a new adapter to the same
            // list.
            weSellAdapter = new WeSellBasketAdapter(Activity, this, weSellBasketItems, isLocalBasket);
            currencySymbol = IxtaLialication.Current.CurrencySymbol;
            // Takes Arguments only when no bundle is set yet, so a bundle that is already set is
            // not overwritten.
            if (bundle == null)
                bundle = this.Arguments;
        }
        /// <summary>
        /// The getter records the current visibility in isFragmentVisible as a side effect before
        /// returning it.
        /// </summary>
        public override bool UserVisibleHint
        {
            get
            {
                isFragmentVisible = base.UserVisibleHint;
                return base.UserVisibleHint;
            }
            // Each set hides the keyboard and redraws the basket. When save-for-later is enabled
            // and the tab has become visible, it also asks the activity to recolour the tab and
            // refresh the save-for-later background.
            set
            {
                objActvity.HideKeyboard(weSellRecyclerView);
                base.UserVisibleHint = value;
                if (weSellAdapter != null)
                {
                    // RefreshAdapterData recomputes this flag only when click and collect is
                    // enabled, so clearing it here keeps it false in the other mode.
                    isCollectionPresent = false;
                    RefreshAdapterData();

                    // The base value is read after the assignment above, so this tests the new
                    // visibility.
                    if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled && base.UserVisibleHint)
                    {
                        objActvity.setWeSellTabTextColor();
                        objActvity.refreshSaveForLaterBackground(EnumBasketType.WeSell);
                    }
                }
            }
        }
        /// <summary>
        /// Inflates the fragment and footer layouts without a parent, finds the controls, and
        /// attaches a vertical LinearLayoutManager and a fresh adapter.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // FindControls reads fragmentView, so this inflation must come first.
            fragmentView = inflater.Inflate(Resource.Layout.WeSellFragment, null);
            footerView = (LinearLayout)inflater.Inflate(Resource.Layout.BasketFragmentFooter, null, false);
            FindControls();
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                weSellRecyclerView.NestedScrollingEnabled = true;
            }
            // The RecyclerView needs its layout manager before it can lay out rows from the
            // adapter.
            layoutManager = new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false);
            weSellRecyclerView.SetLayoutManager(layoutManager);
            // Replaces the adapter made in OnCreate. It is built over the same weSellBasketItems
            // list and the isLocalBasket value current at this point.
            weSellAdapter = new WeSellBasketAdapter(Activity, this, weSellBasketItems, isLocalBasket);
            weSellRecyclerView.SetAdapter(weSellAdapter);

            return fragmentView;
        }

        /// <summary>
        /// Subscribes the button handlers, and OnPause unsubscribes them, so repeated pause and
        /// resume cycles leave one handler per button.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // Clears the checkout guard so checkout can be tried again after returning from
            // another screen.
            clicked = false;
            if (btnStartShopping != null)
            {
                btnStartShopping.Click += OnStartShoppingClick;
            }
            if (btnCheckoutNow != null)
            {
                btnCheckoutNow.Click += OnCheckoutNowButtonClick;
            }
            if (btnRetry != null)
            {
                btnRetry.Click += Retry;
            }
        }

        /// <summary>
        /// Shows the activity's progress dialog and asks it to reload both basket types. The
        /// reloaded data comes back through the activity.
        /// </summary>
        public void Retry(object sender, EventArgs e)
        {
            objActvity.InitializenStartProgressDialog();
            objActvity.GetLanraNiaWeSellBasket(EnumBasketType.Both);
        }

        /// <summary>
        /// Unsubscribes the handlers, hides the empty-state views and cancels any toast. The
        /// view-visibility lines run without null checks, so they expect OnCreateView to have run.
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

            // Hiding the empty state here means UpdateUI decides afresh what to show on the next
            // redraw.
            if (btnStartShopping.Visibility == ViewStates.Visible)
                btnStartShopping.Visibility = ViewStates.Gone;

            if (txtViewNoItemsText.Visibility == ViewStates.Visible)
                txtViewNoItemsText.Visibility = ViewStates.Gone;

            if (btnRetry != null)
            {
                btnRetry.Click -= Retry;
            }
            // Cancels a pending toast so it does not appear over the next screen.
            Common.CancelToast();
        }

        /// <summary>
        /// Opens the home screen so the user can add items to an empty basket.
        /// </summary>
        void OnStartShoppingClick(object sender, EventArgs e)
        {
            Activity.StartActivity(typeof(HomeActivity));
        }

        public void ClearAdapter()
        {
            if (weSellAdapter != null)
            {
                weSellAdapter.ClearData();
            }
        }

        /// <summary>
        /// Checks run in this order: checkout switched off, basket below the minimum, then
        /// collection rows with no fallback chosen yet. Only when none applies does it start the
        /// checkout request. It fetches the server basket again, compares it with the local one,
        /// refreshes payment settings, checks the minimum app version and opens the payment screen.
        /// </summary>
        async void OnCheckoutNowButtonClick(object sender, EventArgs e)
        {
            // A disabled we-sell checkout only shows a short toast, and the button stays usable.
            if (!IxtaLialication.Current.AppSettings.isWeSellCheckoutEnabled)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.CheckoutUnavailable), ToastLength.Short);
            }
            else if (IxtaLialication.Current.AppSettings.WeSellMinimumBasketAmount > weSellBasketData.SellCost)
            {
                // Shown when SellCost is below the minimum setting. For example, with a minimum of
                // 10 and SellCost 8, the alert joins the minimum-amount text, " 10 " and the
                // basket-amount text.
                var builder = new AlertDialog.Builder(Activity);
                AlertDialog alert = builder.Create();
                alert.SetMessage(Common.GetStringResource(Activity, Resource.String.OrderMinimumAmount) + " " + IxtaLialication.Current.AppSettings.WeSellMinimumBasketAmount.AsString() + " " + Common.GetStringResource(Activity, Resource.String.BasketAmountError));
                alert.SetButton("OK", (c, ev) =>
                {
                    alert.Dismiss();
                });
                alert.Show();
            }
            else if (IxtaLialication.Current.CheckoutData.ClicknCollectDeliveryFallbackSelected == false && isCollectionPresent == true)
            {
                // Collection rows are present and no fallback has been chosen, so the popup
                // records that choice. The request is not sent on this tap.
                showClicknCollectConfirmationDialog();
            }
            else
            {
                // Without collection rows, any stored click-and-collect store data is cleared
                // before checkout begins.
                if (!isCollectionPresent)
                {
                    Common.clearClicknCollectStoreData();
                }
                PreferenceHelper pref = null;
                PostLoginSettings settings = null;
                string errorSubtitle = null;

                try
                {
                    // A non-cancelable spinner covers the request. It is dismissed after the catch
                    // blocks, and only while it is still showing and the fragment is attached.
                    progressDialog = new ProgressDialog(Activity) { Indeterminate = true };
                    progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                    progressDialog.SetMessage(Common.GetStringResource(Activity, Resource.String.message_please_wait));
                    progressDialog.SetCancelable(false);
                    progressDialog.Show();

                    if (pref == null)
                        pref = PreferenceHelper.With(IxtaLialication.Current.CurrentContext);

                    // Marks the global checkout as a we-sell order before any request is made.
                    IxtaLialication.Current.CheckoutData.OrderType = EnumOrderType.We_Sell;

                    // Proceeds only when no checkout is in flight and the decrypted isLoggedIn
                    // flag is true. Otherwise the else branch opens the sign-in screen.
                    if (!clicked && PreferenceHelper.With(IxtaLialication.Current.CurrentContext).GetDecryptedBoolean("isLoggedIn", false))
                    {
                        clicked = true;
                        btnCheckoutNow.Enabled = false;
                        GetBasketParms getBasketMessage;

                        // When a store with a nonzero id is chosen, its id goes into the request
                        // so the server answers for that store. Otherwise the request has no store
                        // id.
                        if (IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails != null &&
                            IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store != null &&
                            IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId != 0)
                        {
                            getBasketMessage = new GetBasketParms { MemberId = userId, Mode = Mode.WeSell, StoreId = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId };
                        }
                        else
                        {
                            getBasketMessage = new GetBasketParms { MemberId = userId, Mode = Mode.WeSell };
                        }

                        // Fetches the basket the server now holds. A null result or null
                        // WeSellItems goes to the branch that empties the basket.
                        RalriLin.Messages.Checkout.Basket.BasketData basketdata = await UserSession.PerformTask("GetBasketItems", getBasketMessage, Activity);
                        if (basketdata != null && basketdata.WeSellItems != null)
                        {
                            // Serializes both baskets, each ordered by BoxId then
                            // DeliveryMethodId, and compares the JSON text. Equal text means
                            // checkout may go on. Any difference in item count or in a serialized
                            // field sends the user back with the server's basket.
                            if (string.Compare(JsonConvert.SerializeObject(weSellBasketData.BasketItems.OrderBy(a => a.BoxId).ThenBy(a => a.DeliveryMethodId)),
                                JsonConvert.SerializeObject(PopulateModel(basketdata).BasketItems.OrderBy(a => a.BoxId).ThenBy(a => a.DeliveryMethodId))) == 0)
                            {
                                // The member id for the settings request comes from the encrypted
                                // serialized user record kept in preferences.
                                RalriLin.Helpers.Models.Member userData = JsonConvert.DeserializeObject<RalriLin.Helpers.Models.Member>(IxtaLia.Helpers.PreferenceHelper.With(Activity.ApplicationContext).GetDecryptedString("userDataSerialized", ""));

                                PostLoginSettingParams postLoginParams = new PostLoginSettingParams()
                                {
                                    UserId = userData.MemberId,
                                    PlatformId = (int)EnumPlatform.Android,
                                    AppVersion = Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionCode,
                                    AppEnvironment = Common.GetAppEnvironment()
                                };

                                // Fetches post-login settings, including the minimum supported
                                // version and the payment gateway and payment-method switches that
                                // the next block copies into AppSettings.
                                var settingsdata = await UserSession.PerformTask("GetPostLoginSettings", postLoginParams, Activity);

                                // If the settings call returns null, settings stays null, and the
                                // version check below reads settings.minVersion from it.
                                if (settingsdata != null)
                                {
                                    settings = settingsdata;
                                    PreferenceHelper.With(Activity).PutInt("minVersion", settings.minVersion);
                                    IxtaLialication.Current.AppSettings.BarclaysHmacKey = settings.barclaysSharedSecret;
                                    IxtaLialication.Current.AppSettings.BarclaysCurrencyCode = settings.barclaysCurrencyCode;
                                    IxtaLialication.Current.AppSettings.BarclaysMerchantAccount = settings.barclaysMerchantAccount;
                                    IxtaLialication.Current.AppSettings.BarclaysShopperLocale = settings.locale;
                                    IxtaLialication.Current.AppSettings.BarclaysMerchantReturnUrl = settings.barclaysFormActionUrl;
                                    IxtaLialication.Current.AppSettings.isBarclaysAvsEnabled = settings.isBarclaysAvsEnabled;
                                    IxtaLialication.Current.AppSettings.BarclaysResultUrl = settings.barclaysReturnUrl;
                                    IxtaLialication.Current.AppSettings.isWeSellVoucherEnabled = settings.isWeSellVoucherEnabled;
                                    IxtaLialication.Current.AppSettings.isWeSellCardEnabled = settings.isWeSellCardEnabled;
                                    IxtaLialication.Current.AppSettings.isWeSellPaypalEnabled = settings.isWeSellPaypalEnabled;
                                    IxtaLialication.Current.AppSettings.isWeSellBitcoinEnabled = settings.isWeSellBitcoinEnabled;
                                    IxtaLialication.Current.AppSettings.isPasswordRequiredForEmailChange = settings.isPasswordRequiredForEmailChange;
                                    IxtaLialication.Current.AppSettings.IsPaypalV2ApiEnabled = settings.isPaypalV2ApiEnabled;
                                }

                                // Continues only when the installed version code is nonzero and at
                                // least minVersion. For example, with version 40 and minVersion 42
                                // the update prompt is shown instead.
                                if ((Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionCode != 0) && Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionCode >= settings.minVersion)
                                {
                                    Intent i = new Intent(Activity.ApplicationContext, typeof(IxtaLia.Activities.Checkout.PaymentDetailsActivity));
                                    Helpers.Checkout.BasketData basketData = new Helpers.Checkout.BasketData();
                                    basketData.Basket = weSellBasketData;
                                    basketData.OrderType = EnumOrderType.We_Sell;
                                    basketData.UserId = userId;
                                    basketData.CartId = userId;
                                    // Rebuilds CheckoutData from the current basket just before
                                    // the payment screen starts.
                                    SetGlobalData();
                                    AnalyticsHelper.GetInstance(Activity).LogEventBeginCheckoutWeSell();
                                    Activity.StartActivity(i);
                                }
                                else
                                {
                                    // The return below skips the dismissal after the catch blocks,
                                    // so the progress dialog is hidden here before the
                                    // forced-update prompt.
                                    Activity.RunOnUiThread(() =>
                                    {
                                        progressDialog.Hide();
                                        Common.isForceUpdateRequired(Activity);
                                    });
                                    return;
                                }
                            }
                            else
                            {
                                // The server basket differs. If it still has items, it replaces
                                // the local one, the tab is redrawn and the user is told some
                                // items changed. If it is empty, the empty state is shown.
                                BasketData basket = PopulateModel(basketdata);
                                if (basket != null && basket.BasketItems.Count > 0)
                                {
                                    // Clears the old list object before the static field is
                                    // pointed at the server basket.
                                    weSellBasketData.BasketItems.Clear();
                                    weSellBasketData = basket;
                                    RefreshAdapterData();

                                    // Tells the host activity about the new items only while the
                                    // fragment is attached, because the cast needs a live
                                    // activity.
                                    if (IsAdded)
                                    {
                                        ((BasketActivity)Activity).UpdateWeSellBasket(weSellBasketData.BasketItems);
                                    }

                                    var builder = new AlertDialog.Builder(Activity);
                                    AlertDialog alert = builder.Create();
                                    alert.SetMessage(Common.GetStringResource(Activity, Resource.String.BasketItemInvalidError));
                                    alert.SetButton(Common.GetStringResource(Activity, Resource.String.MessagePopUpOk), (c, ev) =>
                                    {
                                        alert.Dismiss();
                                    });
                                    alert.Show();
                                }
                                else
                                {
                                    // Switches to the empty state by hand and sets the tab header
                                    // count to 0.
                                    btnCheckoutNow.Visibility = ViewStates.Gone;
                                    weSellRecyclerView.Visibility = ViewStates.Gone;
                                    Common.SetActivityBackgroundColor(fragmentView, Color.White);
                                    txtViewNoItemsText.Visibility = ViewStates.Visible;
                                    btnStartShopping.Visibility = ViewStates.Visible;
                                    ((BasketActivity)Activity).updateTabHeaderText(0, Mode.WeSell);
                                }
                            }
                        }
                        else
                        {
                            // No usable server basket: the local items are cleared, the empty
                            // state is shown with a zero count, and an alert explains that basket
                            // items were invalid.
                            if (weSellBasketData != null)
                                weSellBasketData.BasketItems.Clear();

                            btnCheckoutNow.Visibility = ViewStates.Gone;
                            weSellRecyclerView.Visibility = ViewStates.Gone;
                            Common.SetActivityBackgroundColor(fragmentView, Color.White);
                            txtViewNoItemsText.Visibility = ViewStates.Visible;
                            btnStartShopping.Visibility = ViewStates.Visible;
                            ((BasketActivity)Activity).updateTabHeaderText(0, Mode.WeSell);
                            var builder = new AlertDialog.Builder(Activity);
                            AlertDialog alert = builder.Create();
                            alert.SetMessage(Common.GetStringResource(Activity, Resource.String.BasketItemInvalidError));
                            alert.SetButton(Common.GetStringResource(Activity, Resource.String.MessagePopUpOk), (c, ev) =>
                            {
                                alert.Dismiss();
                            });
                            alert.Show();
                        }
                    }
                    else
                    {
                        // A signed-out user is sent to sign in. The extra marks that the request
                        // came from the basket screen.
                        Intent iSignIn = new Intent(Activity, typeof(UserSignInSignUpActivity));
                        iSignIn.PutExtra("reqFromBasketActivity", true);
                        Activity.StartActivity(iSignIn);
                        objActvity.updateBasketType(2);

                    }
                }
                catch (TimeoutException ex)
                {
                    Common.TrackError(ex);
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.RequestTimedOut);
                    Snackbar.Make(btnCheckoutNow, errorSubtitle, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(Activity, Resource.String.DismissErrorText), (v) => { Common.HideSnackBar(); })
                       .Show();
                }
                catch (WebException)
                {
                    // CheckNetworkConnection shows its own no-internet snackbar when offline. A
                    // message is set here only when the device is connected, so a connected
                    // failure counts as a timeout.
                    if (await CheckNetworkConnection())
                    {
                        errorSubtitle = Common.GetStringResource(Activity, Resource.String.RequestTimedOutMessage);
                    }
                    if (!(string.IsNullOrEmpty(errorSubtitle)))
                    {
                        Snackbar.Make(btnCheckoutNow, errorSubtitle, Snackbar.LengthIndefinite)
                          .SetAction(Common.GetStringResource(Activity, Resource.String.DismissErrorText), (v) => { Common.HideSnackBar(); })
                          .Show();
                    }
                }
                catch (ApplicationException ex)
                {
                    Common.TrackError(ex);
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.ApplicationError);
                    Snackbar.Make(btnCheckoutNow, errorSubtitle, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(Activity, Resource.String.DismissErrorText), (v) => { Common.HideSnackBar(); })
                       .Show();
                }
                catch (Exception ex)
                {
                    Common.TrackError(ex);
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.ApplicationError);
                    Snackbar.Make(btnCheckoutNow, errorSubtitle, Snackbar.LengthIndefinite)
                        .SetAction(Common.GetStringResource(Activity, Resource.String.DismissErrorText), (v) => { Common.HideSnackBar(); })
                       .Show();
                }
                // Runs after every path except the early return for a forced update, so the button
                // can be tapped again.
                clicked = false;
                btnCheckoutNow.Enabled = true;
                if (progressDialog != null && progressDialog.IsShowing && IsAdded)
                    progressDialog.Dismiss();
            }
        }
        
        /// <summary>
        /// Lets the user choose what happens to collection rows. Pressing the button stores the
        /// choice in CheckoutData and sets the selected flag, which lets the next checkout tap get
        /// past the popup check. Exceptions are swallowed, so a failure simply shows no popup.
        /// </summary>
        public void showClicknCollectConfirmationDialog()
        {
            try
            {
                int methodId = 1;//by Default Click and Collect is Selected

                View view = Activity.LayoutInflater.Inflate(Resource.Layout.CnCDeliveConfirmationPopup, null);
                // The dialog and the view it shows are set only on the first call. Later calls
                // inflate a new view for the handlers below but reuse the existing dialog.
                if (clicknCollectPopup == null)
                {
                    clicknCollectPopup = new AlertDialog.Builder(Activity).Create();
                    clicknCollectPopup.SetView(view);
                    clicknCollectPopup.SetCanceledOnTouchOutside(true);
                    clicknCollectPopup.SetCancelable(false);
                }

                ImageView btnClose = view.FindViewById<ImageView>(Resource.Id.btnClose);
                RadioButton rbClickandCollect = view.FindViewById<RadioButton>(Resource.Id.rbClickandCollect);
                RadioButton rbClickandDelivery = view.FindViewById<RadioButton>(Resource.Id.rbClickandDelivery);
                Button btnCashfree = view.FindViewById<Button>(Resource.Id.btnCashfree);

                btnClose.Click += delegate
                {
                    clicknCollectPopup.Dismiss();
                };


                // The two radio buttons write different values into the local methodId, and the
                // confirm handler stores that value.
                rbClickandDelivery.Click += delegate
                {
                    methodId = 0;
                };

                rbClickandCollect.Click += delegate
                {
                    methodId = 1;
                };

                // Stores the chosen fallback method and marks it as selected, closes the popup and
                // redraws the rows so the adapter can show the choice.
                btnCashfree.Click += delegate
                {
                    IxtaLialication.Current.CheckoutData.ClicknCollectDeliveryFallbackMethodId = methodId;
                    IxtaLialication.Current.CheckoutData.ClicknCollectDeliveryFallbackSelected = true;
                    clicknCollectPopup.Dismiss();
                    weSellAdapter.NotifyDataSetChanged();
                };

                // Calls Show only when the dialog is not already on screen, so a repeated tap does
                // not stack dialogs.
                if (clicknCollectPopup != null && !clicknCollectPopup.IsShowing)
                {
                    clicknCollectPopup.Show();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Copies the we-sell basket into CheckoutData.Basket with its delivery charge, sell cost
        /// and total, and records the user id and order type. RefreshAdapterData calls it on every
        /// redraw, so CheckoutData follows each change. Exceptions are only written to the console.
        /// </summary>
        void SetGlobalData()
        {
            try
            {
                if (IxtaLialication.Current.CheckoutData == null)
                    IxtaLialication.Current.CheckoutData = new CheckoutData();
                if (IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails == null)
                    IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails = new RalriLin.Messages.Stores.StoreDetailsData();
                // Resets WeSellData but keeps any vouchers, and runs before the basket is rebuilt.
                RestoreVouchers();
                IxtaLialication.Current.CheckoutData.Basket = new BasketData { BasketItems = new List<BasketItem>() };
                IxtaLialication.Current.CheckoutData.Basket.BasketItems.Clear();
                IxtaLialication.Current.CheckoutData.Basket.DeliveryCharge = weSellBasketData.DeliveryCharge;
                IxtaLialication.Current.CheckoutData.Basket.TotalSellCost = weSellBasketData.TotalSellCost;
                IxtaLialication.Current.CheckoutData.Basket.SellCost = weSellBasketData.SellCost;
                IxtaLialication.Current.CheckoutData.UserId = userId;
                // Skips rows with BoxId "-1" and every row flagged collectionItemMovetoDelivery,
                // which covers the "-1" and "-3" marker rows. For example, rows [A, "-3" marker,
                // B] give a checkout basket of [A, B].
                foreach (var item in weSellBasketData.BasketItems)
                {
                    if (item.BoxId != "-1" && item.collectionItemMovetoDelivery == false)
                    {
                        BasketItem itemData = new BasketItem
                        {
                            BoxId = item.BoxId,
                            BoxName = item.BoxName,
                            CashPrice = item.CashPrice,
                            CategoryFriendlyName = item.CategoryFriendlyName,
                            CategoryName = item.CategoryName,
                            EcomQuantityOnHand = item.EcomQuantityOnHand,
                            ExchangePrice = item.ExchangePrice,
                            ImageUrls = new ProductImageUrl
                            {
                                LargeImageURL = item.ImageUrls.LargeImageURL,
                                MediumImageURL = item.ImageUrls.MediumImageURL,
                                SmallImageURL = item.ImageUrls.SmallImageURL,
                                MasterBoxLarge=item.ImageUrls.MasterBoxLarge,
                                MasterBoxMedium=item.ImageUrls.MasterBoxMedium,
                                MasterBoxSmall=item.ImageUrls.SmallImageURL

                            },
                            DeliveryMethodId = item.DeliveryMethodId,
                            ItemDeliveryCharge = item.ItemDeliveryCharge,
                            Quantity = item.Quantity,
                            SellPrice = item.SellPrice,
                            SuperCatFriendlyName = item.SuperCatName,
                            SuperCatName = item.SuperCatName,
                            BoxSaleAllowed = item.BoxSaleAllowed,
                            BoxBuyAllowed = item.BoxBuyAllowed,
                            BoxWebSaleAllowed = item.BoxWebSaleAllowed,
                            BoxWebBuyAllowed = item.BoxWebBuyAllowed,
                            CollectionQuantity = item.CollectionQuantity,
                            IsImageTypeInternal = item.IsImageTypeInternal,
                            ImageNames = item.ImageNames
                        };
                        IxtaLialication.Current.CheckoutData.Basket.BasketItems.Add(itemData);
                    }
                }
                // Copies into a new list, so the Clear of tempWeSellBasketItems in the next
                // RefreshAdapterData does not empty the checkout copy.
                IxtaLialication.Current.CheckoutData.Basket.WeSellBasketTempItems = new List<BasketItem>(tempWeSellBasketItems);
                IxtaLialication.Current.CheckoutData.OrderType = EnumOrderType.We_Sell;
                // Passes basket type 2 to the activity. RemoveData's callers and
                // refreshSaveForLaterData use the same value.
                objActvity.updateBasketType(2);

            }

            catch (Exception e)

            {
                System.Console.WriteLine("Exiss{0}", e.Message);
            }
        }
        /// <summary>
        /// Looks up every control from fragmentView. If data arrived before the view existed, it
        /// draws the data straight away.
        /// </summary>
        private void FindControls()
        {
            weSellRecyclerView = fragmentView.FindViewById<RecyclerView>(Resource.Id.weSellRecyclerView);
            btnStartShopping = fragmentView.FindViewById<Button>(Resource.Id.btnStartShopping);
            txtViewNoItemsText = fragmentView.FindViewById<TextView>(Resource.Id.txtViewNoItemsText);
            btnCheckoutNow = fragmentView.FindViewById<Button>(Resource.Id.btnCheckoutNow);
            errorLayout = fragmentView.FindViewById<LinearLayout>(Resource.Id.errorLayout);
            btnRetry = fragmentView.FindViewById<Button>(Resource.Id.btnRetry);
            txtErrorTitle = fragmentView.FindViewById<TextView>(Resource.Id.txtErrorTitle);
            txtErrorDescription = fragmentView.FindViewById<TextView>(Resource.Id.txtErrorDescription);
            txtCnCItemNotAvailableText = fragmentView.FindViewById<TextView>(Resource.Id.txtCnCItemNotAvailableText);

            // Covers the case where UpdateFragmentData finished before OnCreateView. Without it
            // the freshly created view would stay blank until the next refresh.
            if (isLoadingComplete)
            {
                UpdateUI(true);
                RefreshAdapterData();
                
            }
        }

        /// <summary>
        /// Keeps the vouchers from the previous WeSellData in a new list and replaces everything
        /// else with a fresh WeSellData. With no earlier vouchers, WeSellData is simply replaced.
        /// </summary>
        private void RestoreVouchers()
        {
            if (IxtaLialication.Current.CheckoutData.WeSellData != null && IxtaLialication.Current.CheckoutData.WeSellData.Vouchers != null)
            {
                List<Models.Voucher> vouchers = new List<Models.Voucher>();
                foreach (var item in IxtaLialication.Current.CheckoutData.WeSellData.Vouchers)
                {
                    vouchers.Add(item);
                }
                IxtaLialication.Current.CheckoutData.WeSellData = new WeSellData {};
                IxtaLialication.Current.CheckoutData.WeSellData.Vouchers = vouchers;
            }
            else
            {
                IxtaLialication.Current.CheckoutData.WeSellData = new WeSellData {};
            }
        }

        /// <summary>
        /// Takes the loaded basket and user id. When click and collect is on, it moves collection
        /// rows that cannot be collected but can be delivered over to delivery, then draws. It is
        /// async void and swallows exceptions, but the finally block always marks loading as
        /// complete.
        /// </summary>
        public async void UpdateFragmentData(BasketData weSellBsktResp, int usrId)
        {
            try
            {
                // Binds the adapter again in case the RecyclerView was recreated after the adapter
                // was set.
                if (weSellAdapter != null && weSellRecyclerView != null)
                {
                    weSellRecyclerView.SetAdapter(weSellAdapter);
                }
                weSellBasketData = weSellBsktResp;
                userId = usrId;
                // A user id of 0 selects the local-database branches.
                isLocalBasket = (usrId == 0) ? true : false;

                if (weSellBasketData != null && weSellBasketData.BasketItems.Count > 0)
                {
                    // A collection row counts as invalid when it has no collection stock or store
                    // sale is not allowed, while online stock is above zero and web sale is
                    // allowed. For example, collection quantity 0, online stock 3 and web sale
                    // allowed makes the row invalid.
                    var invalidItems = weSellBasketData.BasketItems.FindAll(e => (e.CollectionQuantity <= 0 || !e.BoxSaleAllowed) && e.DeliveryMethodId == (int)EnumDeliveryMethod.Collection && e.EcomQuantityOnHand > 0 && e.BoxWebSaleAllowed).ToList();
                    if (invalidItems.Count > 0 && IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                    {
                        await UpdatestockAllocationdataAsync(invalidItems);
                    }
                    UpdateUI(true);
                }
                else
                {
                    UpdateUI(false);
                }
                // Runs on both the items and the empty path, so totals and the checkout state are
                // always recomputed.
                RefreshAdapterData();
            }
            catch (Exception)
            {

            }
            finally
            {
                // Set even after an exception, so FindControls will still try to draw the view.
                isLoadingComplete = true;
            }
        }

        /// <summary>
        /// Moves collection rows over to delivery. Signed-in users get a bulk server update, and on
        /// success the list gets a "-3" marker row after each moved item. Signed-out users get
        /// local database updates and a "-1" " Move" marker row. If no real collection row remains
        /// after a successful server update, the stored store data is cleared.
        /// </summary>
        private async Task UpdatestockAllocationdataAsync(List<BasketItem> listItemsTobeMovetoDelivery)
        {
            List<Dictionary<string, object>> itemDataList = new List<Dictionary<string, object>>();

            foreach (var invalidItem in listItemsTobeMovetoDelivery)
            {
                // Leaves out rows with no online stock, and rows not allowed for web sale when box
                // flags are on.
                if (invalidItem.EcomQuantityOnHand > 0 && (IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled ? invalidItem.BoxWebSaleAllowed : true))
                {
                    BasketItem basketItem = weSellBasketData.BasketItems.FirstOrDefault(box => box.BoxId == invalidItem.BoxId && !(box.DeliveryMethodId == invalidItem.DeliveryMethodId));
                    // If the same box is already in the basket under another delivery method, the
                    // quantity sent is one higher. For example, quantity 2 is sent as 3.
                    invalidItem.Quantity = (basketItem != null) ? invalidItem.Quantity + 1 : invalidItem.Quantity;
                    Dictionary<string, object> item = new Dictionary<string, object>
                        {
                            ["mode"] = (int)Mode.WeSell,
                            ["quantity"] = invalidItem.Quantity,
                            ["boxId"] = invalidItem.BoxId,
                            ["deliveryMethodId"] = 1
                        };
                    itemDataList.Add(item);
                }
            }

            // Wraps the serialized array as {"wesellItems":[...]}, with each entry carrying the
            // mode, quantity, box id and the literal delivery method 1.
            string bulkItemData = JsonConvert.SerializeObject(itemDataList);
            JObject jObject = JObject.Parse("{\"wesellItems\":" + bulkItemData + "}");


            // Signed-in branch. Errors end in a long toast of errorSubtitle, and the basket list
            // is left as it was.
            if (userId != 0)
            {
                try
                {
                    GetBasketParms basketMessage = new GetBasketParms { MemberId = userId, BasketData = jObject };
                    bool status = await UserSession.PerformTask("UpdateBasketItemDeliveryStatus", basketMessage, Activity);

                    if (status)
                    {
                        foreach (var itemData in listItemsTobeMovetoDelivery)
                        {
                            // The index is taken before the insert. If the row is not found,
                            // FindIndex returns -1 and the marker goes in at position 0.
                            int index = weSellBasketData.BasketItems.FindIndex(e => e.BoxId == itemData.BoxId && e.DeliveryMethodId == itemData.DeliveryMethodId);
                            var item = new BasketItem();
                            item.BoxId = "-3";
                            item.collectionItemMovetoDelivery = true;
                            item.DeliveryMethodId = (int)RalriLin.Entities.EnumDeliveryMethod.Collection;
                            item.BoxName = itemData.BoxName;
                            weSellBasketData.BasketItems.Insert(index + 1, item);
                            // Looks for a row of the same box whose DeliveryMethodId is 1. If one
                            // exists the moved row is merged into it, otherwise the moved row is
                            // retagged as Delivery.
                            var availableItem = weSellBasketData.BasketItems.Find(x => x.BoxId == itemData.BoxId && 1 == x.DeliveryMethodId);

                            if (availableItem != null)
                            {
                                availableItem.Quantity = availableItem.Quantity + 1;
                                // Scales the row's delivery charge by the new quantity. For
                                // example, a charge of 2 and a new quantity of 3 give 6.
                                availableItem.ItemDeliveryCharge = availableItem.ItemDeliveryCharge * availableItem.Quantity;
                                weSellBasketData.BasketItems.Remove(itemData);
                            }
                            else
                            {
                                weSellBasketData.BasketItems.Find(x => x.BoxId == itemData.BoxId && x.DeliveryMethodId == itemData.DeliveryMethodId).DeliveryMethodId = (int)RalriLin.Entities.EnumDeliveryMethod.Delivery;
                            }
                        }
                        // The "-3" markers are ignored here, so only real collection rows keep the
                        // chosen store.
                        if (weSellBasketData.BasketItems.Find(x => x.DeliveryMethodId == (int)RalriLin.Entities.EnumDeliveryMethod.Collection && x.BoxId != "-3") == null)
                        {
                            Common.clearClicknCollectStoreData();
                        }
                    }
                }
                catch (TimeoutException ex)
                {
                    Common.TrackError(ex);
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.RequestTimedOut);
                }
                catch (WebException)
                {
                    if (await CheckNetworkConnection())
                    {
                        errorSubtitle = Common.GetStringResource(Activity, Resource.String.NetworkErrorMessage);
                    }
                }
                catch (ApplicationException ex)
                {
                    Common.TrackError(ex);
                    errorSubtitle = ex.Message;
                }
                catch (Exception ex)
                {
                    Common.TrackError(ex);
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.ApplicationError);
                }
                if (!(string.IsNullOrEmpty(errorSubtitle)))
                {
                    Common.ShowToastNew(Activity, errorSubtitle, ToastLength.Long);
                }
            }
            else
            {
                // Local branch: the same move is done through the local database. Errors here are
                // not caught inside this method.
                foreach (var item in listItemsTobeMovetoDelivery)
                {
                    BasketItem basketItem = weSellBasketData.BasketItems.FirstOrDefault(box => box.BoxId == item.BoxId && !(box.DeliveryMethodId == (int)RalriLin.Entities.EnumDeliveryMethod.Collection));
                    var index = weSellBasketData.BasketItems.FindIndex(box => box.BoxId == item.BoxId);
                    if (basketItem != null)
                    {
                        GarvaNo.App.Database.UpdateCnCBasketItem(basketItem.BoxId, (int)Mode.WeSell, 0, item.DeliveryMethodId);
                        basketItem.Quantity = item.Quantity + 1;
                    }

                    // When the local row moves to Delivery, only the first in-memory row for that
                    // box takes the new method and quantity, because the loop breaks after one.
                    if (GarvaNo.App.Database.UpdateBasketItemDelivery(item.BoxId, (int)Mode.WeSell, (int)EnumDeliveryMethod.Delivery, item.Quantity))
                    {
                        // The break means a second row for the same box keeps its old method and
                        // quantity.
                        foreach (var itemss in weSellBasketData.BasketItems.Where(r => r.BoxId == item.BoxId))
                        {
                            itemss.DeliveryMethodId = (int)RalriLin.Entities.EnumDeliveryMethod.Delivery;
                            itemss.Quantity = item.Quantity;

                            break;
                        }
                    }
                    // The marker goes right after the first row with this box id, whatever that
                    // row's delivery method.
                    var itemToInsert = new BasketItem();
                    itemToInsert.BoxId = "-1";
                    itemToInsert.collectionItemMovetoDelivery = true;
                    itemToInsert.DeliveryMethodId = (int)RalriLin.Entities.EnumDeliveryMethod.Collection;
                    itemToInsert.BoxName = " Move";
                    weSellBasketData.BasketItems.Insert(index + 1, itemToInsert);
                }
            }
        }
        /// <summary>
        /// Rebuilds all derived state from weSellBasketData. It sets the sell cost and delivery
        /// charge, works out the box-flag and click-and-collect blocks, builds the sectioned list,
        /// sets the total, picks empty or list view, feeds the adapter, copies the data into
        /// CheckoutData and sets the checkout button. Callers mutate the list first and call this
        /// to make the change visible.
        /// </summary>
        private void RefreshAdapterData()
        {
            weSellAdapter.ClearData();

            // Reloads the wish list first, so rows drawn afterwards see the current save-for-later
            // state.
            if (IxtaLialication.Current.AppSettings.IsSaveForLaterEnabled)
                Common.RefreshWishList();

            if (weSellBasketData != null && weSellBasketData.BasketItems != null)
            {

                // Sums quantity times sell price over every row, marker rows included. For
                // example, 2 at 5 and 1 at 3 give 13.
                weSellBasketData.SellCost = weSellBasketData.BasketItems.Sum(objItem => (objItem.Quantity * objItem.SellPrice));

                if (IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred != 0)
                {
                    // The per-item charge applies to Delivery rows and rows with method 0 whose
                    // price is below the exemption. For example, with a charge of 1.5 and an
                    // exemption of 10, rows (2 at 5, Delivery) and (1 at 12, Delivery) give 3.
                    // When neither charge setting is positive, the earlier DeliveryCharge stays.
                    weSellBasketData.DeliveryCharge = weSellBasketData.BasketItems.Where(objItem => (objItem.SellPrice < IxtaLialication.Current.AppSettings.ItemDeliveryExemption && (objItem.DeliveryMethodId == (int)EnumDeliveryMethod.Delivery || objItem.DeliveryMethodId == 0))).ToList()
                                                        .Sum(objItem => (objItem.Quantity * IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred));
                }
                else if (IxtaLialication.Current.AppSettings.OrderDeliveryChargeIncurred > 0)
                {
                    // An exemption of 0 means the order charge always applies. Otherwise it
                    // applies only below the exemption amount; from it on, delivery is free.
                    if (weSellBasketData.SellCost < IxtaLialication.Current.AppSettings.OrderDeliveryExemption || IxtaLialication.Current.AppSettings.OrderDeliveryExemption == 0)
                    {
                        // For example, with a charge of 2 and an exemption of 20, SellCost 13
                        // gives 2 and SellCost 25 gives 0.
                        weSellBasketData.DeliveryCharge = IxtaLialication.Current.AppSettings.OrderDeliveryChargeIncurred;
                    }
                    else
                    {
                        weSellBasketData.DeliveryCharge = 0;
                    }
                }
                // Applies only with box flags on and click and collect off. Any row that cannot be
                // sold, or can be sold but not on the web, marks the basket as out-of-box and dims
                // and disables checkout.
                if (IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled && !IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                {
                    boxWebDontSellList = weSellBasketData.BasketItems.FindAll(obj => obj.BoxSaleAllowed == true && obj.BoxWebSaleAllowed == false);
                    boxDontSellList = weSellBasketData.BasketItems.FindAll(obj => obj.BoxSaleAllowed == false);
                    if (boxWebDontSellList.Count != 0 || boxDontSellList.Count != 0)
                    {
                        weSellBasketData.IsOutOfBoxItemPresent = true;
                        btnCheckoutNow.Alpha = 0.5f;
                        btnCheckoutNow.Clickable = false;
                    }
                    else
                    {
                        weSellBasketData.IsOutOfBoxItemPresent = false;
                        btnCheckoutNow.Alpha = 1f;
                        btnCheckoutNow.Clickable = true;
                    }

                }
                // Rebuilt on every pass, so rows that no longer qualify drop out of the blocking
                // list.
                boxNotAvailableCnc.Clear();
                if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                {
                    // Two passes over the basket: delivery rows first, then collection rows. The
                    // display list therefore reads Delivery header and rows, then Collection
                    // header and rows.
                    tempWeSellBasketItems.Clear();
                    bool isDeliveryPresent = false;
                    for (int i = 0; i < weSellBasketData.BasketItems.Count; i++)
                    {
                        if (weSellBasketData.BasketItems[i].DeliveryMethodId == (int)EnumDeliveryMethod.Delivery || weSellBasketData.BasketItems[i].DeliveryMethodId == 0)
                        {
                            isDeliveryPresent = true;
                            // The header is found by its name, and the first delivery row adds the
                            // "-1" header at the front of the list.
                            if (tempWeSellBasketItems.Find(x => x.BoxName == "Delivery") == null)
                            {
                                tempheaderItem = new BasketItem();
                                tempheaderItem.BoxName = "Delivery";
                                tempheaderItem.BoxId = "-1";
                                tempWeSellBasketItems.Insert(0, tempheaderItem);
                                weSellBasketData.BasketItems[i].addedIncollectionQuantity = false;
                                tempWeSellBasketItems.Add(weSellBasketData.BasketItems[i]);
                            }
                            else
                            {
                                weSellBasketData.BasketItems[i].addedIncollectionQuantity = false;
                                tempWeSellBasketItems.Add(weSellBasketData.BasketItems[i]);
                            }

                            // A delivery row is unavailable when it has no online stock, or when
                            // box flags are on and store sale or web sale is not allowed. It is
                            // then flagged deliveryNotPresent and blocks checkout.
                            if ((IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled ? !weSellBasketData.BasketItems[i].BoxSaleAllowed || !weSellBasketData.BasketItems[i].BoxWebSaleAllowed : false) || weSellBasketData.BasketItems[i].EcomQuantityOnHand <= 0)
                            {
                                weSellBasketData.BasketItems[i].deliveryNotPresent = true;
                                if (!boxNotAvailableCnc.Contains(weSellBasketData.BasketItems[i]))
                                {
                                    boxNotAvailableCnc.Add(weSellBasketData.BasketItems[i]);
                                }
                            }
                            else
                            {
                                weSellBasketData.BasketItems[i].deliveryNotPresent = false;
                            }
                        }
                    }

                    // Reset here because this pass is the only place the flag is recomputed in
                    // this mode.
                    isCollectionPresent = false;
                    for (int i = 0; i < weSellBasketData.BasketItems.Count; i++)
                    {
                        if (weSellBasketData.BasketItems[i].DeliveryMethodId == (int)RalriLin.Entities.EnumDeliveryMethod.Collection)
                        {
                            // The "-3" marker rows are still listed under the Collection section
                            // but do not count as real collection items.
                            if (weSellBasketData.BasketItems[i].BoxId != "-3")
                            {
                                isCollectionPresent = true;
                            }

                            // The first collection row appends the "-2" header, so it lands after
                            // every delivery row.
                            if (tempWeSellBasketItems.Find(x => x.BoxName == "Collection") == null)
                            {
                                tempheaderItem = new BasketItem();
                                tempheaderItem.BoxName = "Collection";
                                tempheaderItem.BoxId = "-2";
                                tempWeSellBasketItems.Add(tempheaderItem);
                                weSellBasketData.BasketItems[i].addedIncollectionQuantity = false;
                                tempWeSellBasketItems.Add(weSellBasketData.BasketItems[i]);
                            }
                            else
                            {
                                weSellBasketData.BasketItems[i].addedIncollectionQuantity = false;
                                tempWeSellBasketItems.Add(weSellBasketData.BasketItems[i]);
                            }

                            // A collection row is unavailable when it has no collection stock, or
                            // when box flags are on and store sale is not allowed. If it also
                            // cannot be delivered, it is flagged collectionItemNeedToDelete.
                            // Marker rows never enter the blocking list.
                            if ((IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled ? !weSellBasketData.BasketItems[i].BoxSaleAllowed : false) || weSellBasketData.BasketItems[i].CollectionQuantity <= 0)
                            {
                                if (!boxNotAvailableCnc.Contains(weSellBasketData.BasketItems[i]) && weSellBasketData.BasketItems[i].BoxId != "-3")
                                {
                                    boxNotAvailableCnc.Add(weSellBasketData.BasketItems[i]);
                                }
                                if ((IxtaLialication.Current.AppSettings.IsBoxesFlagsEnabled ? !weSellBasketData.BasketItems[i].BoxWebSaleAllowed : false) || weSellBasketData.BasketItems[i].EcomQuantityOnHand <= 0)
                                {
                                    weSellBasketData.BasketItems[i].collectionItemNeedToDelete = true;
                                }
                            }
                        }
                    }

                    // A basket with only collection rows carries no delivery charge.
                    if (!isDeliveryPresent)
                    {
                        weSellBasketData.DeliveryCharge = 0;
                    }
                }
                else
                {
                    // Without click and collect, the display list is the basket list itself, not a
                    // copy.
                    tempWeSellBasketItems = weSellBasketData.BasketItems;
                }
                // Total is sell cost plus delivery. With the figures above, 13 + 3 = 16.
                weSellBasketData.TotalSellCost = weSellBasketData.SellCost + weSellBasketData.DeliveryCharge;
                UpdateUI(weSellBasketData.BasketItems.Count > 0 ? true : false);
                // An out-of-box basket is shown unsectioned, from the full basket list, with the
                // adapter's out-of-box flag set.
                if (weSellBasketData.IsOutOfBoxItemPresent)
                {
                    weSellAdapter.FeedData(weSellBasketData.BasketItems, weSellBasketData, isLocalBasket, true);
                    btnCheckoutNow.Alpha = 0.5f;
                    btnCheckoutNow.Clickable = false;
                }
                else
                {
                    weSellAdapter.FeedData(tempWeSellBasketItems, weSellBasketData, isLocalBasket, false);
                }
                // CheckoutData is refreshed before the button state is decided, and SetGlobalData
                // is called on every redraw.
                SetGlobalData();
                setPaynowBtnVisibility();
            }
        }

        /// <summary>
        /// Sets the checkout button from the collection and blocking state. Collection rows with a
        /// chosen store enable it, collection rows without a store dim it, and a basket with no
        /// collection rows enables it. Any blocking row then dims it again and, with click and
        /// collect on, shows the unavailable message. An exception enables the button and hides the
        /// message.
        /// </summary>
        public void setPaynowBtnVisibility()
        {
            try
            {
                // A store counts as chosen only when the store details and the store are set and
                // StoreId is nonzero.
                if (isCollectionPresent && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails != null && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store != null &&
                                IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId != 0)
                {
                    btnCheckoutNow.Alpha = 1f;
                    btnCheckoutNow.Clickable = true;
                    txtCnCItemNotAvailableText.Visibility = ViewStates.Gone;
                }
                else if (isCollectionPresent)
                {
                    btnCheckoutNow.Alpha = 0.5f;
                    btnCheckoutNow.Clickable = false;
                }
                else
                {
                    btnCheckoutNow.Alpha = 1f;
                    btnCheckoutNow.Clickable = true;
                    txtCnCItemNotAvailableText.Visibility = ViewStates.Gone;
                }

                // Checked last, so a blocking row overrides any enabled state set above.
                if (boxNotAvailableCnc != null && boxNotAvailableCnc.Count > 0)
                {
                    btnCheckoutNow.Alpha = 0.5f;
                    btnCheckoutNow.Clickable = false;
                    if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                    {
                        txtCnCItemNotAvailableText.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    txtCnCItemNotAvailableText.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception)
            {
                // Any failure leaves checkout usable and hides the message.
                btnCheckoutNow.Alpha = 1f;
                btnCheckoutNow.Clickable = true;
                txtCnCItemNotAvailableText.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Outside the error state it shows either the list with a grey background or the empty
        /// state with a white one. The checkout button appears only when we-sell checkout is
        /// enabled. In the error state it picks a no-internet or a server-error title by comparing
        /// errorSubtitle with two network messages, and it does so only while the fragment is
        /// attached.
        /// </summary>
        private void UpdateUI(bool isItemAvailable)
        {
            if (!isInErrorState)
            {
                errorLayout.Visibility = ViewStates.Gone;
                if (isItemAvailable)
                {
                    txtViewNoItemsText.Visibility = ViewStates.Gone;
                    btnStartShopping.Visibility = ViewStates.Gone;
                    Common.SetActivityBackgroundColor(fragmentView, Color.ParseColor("#eeeeee"));
                    if (IxtaLialication.Current.AppSettings.isWeSellCheckoutEnabled)
                    {
                        btnCheckoutNow.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        btnCheckoutNow.Visibility = ViewStates.Gone;
                    }
                    weSellRecyclerView.Visibility = ViewStates.Visible;

                }
                else
                {
                    btnCheckoutNow.Visibility = ViewStates.Gone;
                    weSellRecyclerView.Visibility = ViewStates.Gone;
                    Common.SetActivityBackgroundColor(fragmentView, Color.White);
                    txtViewNoItemsText.Visibility = ViewStates.Visible;
                    btnStartShopping.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                if (IsAdded)
                {
                    // errorSubtitle is dereferenced here, so isInErrorState must not be set while
                    // it is null.
                    if (errorSubtitle.Equals(Common.GetStringResource(Activity, Resource.String.NetworkErrorMessage)) || errorSubtitle.Equals(Common.GetStringResource(Activity, Resource.String.NoInternetConnectionTryAgainLater)))
                    {
                        ShowError(Common.GetStringResource(Activity, Resource.String.NoInternetConnection), errorSubtitle);
                    }
                    else
                    {
                        ShowError(Common.GetStringResource(Activity, Resource.String.ServerError), errorSubtitle);
                    }
                }

            }
        }

        /// <summary>
        /// Hides the list, the empty state and the checkout button, then shows the error panel with
        /// the given title and text.
        /// </summary>
        public void ShowError(string errorTitle, string errorSubtitle)
        {
            btnCheckoutNow.Visibility = ViewStates.Gone;
            weSellRecyclerView.Visibility = ViewStates.Gone;
            btnStartShopping.Visibility = ViewStates.Gone;
            txtViewNoItemsText.Visibility = ViewStates.Gone;

            errorLayout.Visibility = ViewStates.Visible;
            txtErrorTitle.Text = errorTitle;
            txtErrorDescription.Text = errorSubtitle;
        }

        /// <summary>
        /// Removes every out-of-box row one at a time, each through its own RemoveData call. It
        /// needs RefreshAdapterData to have built both box-flag lists.
        /// </summary>
        public async Task RemoveBoxflagItems()
        {
            var combineList = boxDontSellList.Concat(boxWebDontSellList);
            foreach (var item in combineList)
            {
                await RemoveData(item.BoxId, item.DeliveryMethodId);
            }
        }

        /// <summary>
        /// Does nothing when no rows block checkout. Otherwise it removes all of them in one
        /// RemoveCnCData call.
        /// </summary>
        public async Task RemoveAllNotAvailableItems()
        {
            if (boxNotAvailableCnc != null && boxNotAvailableCnc.Count > 0)
            {
                await RemoveCnCData();
            }
        }
        /// <summary>
        /// For addtoSaveforlater to  Favourites Items post Visit and delete same from basket on button click
        /// </summary>
        public async Task AddCnCItemsToSfl()
        {
            // Adds each blocking row to save-for-later unless it is already there, then removes
            // all blocking rows from the basket. The removal also covers rows whose save failed.
            // Result code 1 refreshes the save-for-later tab, 2 shows a no-internet toast and 4 a
            // maximum-reached toast.
            if (boxNotAvailableCnc != null && boxNotAvailableCnc.Count > 0)
            {
                try
                {
                    foreach (BasketItem item in boxNotAvailableCnc)
                    {
                        var savedata = GarvaNo.App.Database.GetWishListItems(item.BoxId);
                        // A row already in the local wish list under the same box id, compared
                        // case-insensitively, is not saved again.
                        if (savedata == null || !savedata.BoxId.Equals(item.BoxId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            int result = await FavouritesHelper.AddOrDeleteFavouritesAsync(Activity, item.BoxId, item);
                            if (Activity != null)
                            {
                                // The result is handled on the UI thread, and the refresh is not
                                // awaited by this loop, so the bulk removal below can start first.
                                Activity.RunOnUiThread(async () =>
                                {
                                    if (result == 1)
                                    {
                                        await refreshSaveForLaterData(item.BoxId, result);
                                    }
                                    else
                                    {
                                        if (result == 2)
                                        {
                                            Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.NoInternetConnectionTryAgainLater), ToastLength.Short);
                                        }
                                        else if (result == 4)
                                        {
                                            Common.ShowToast(Activity, Common.GetStringResource(Activity, Resource.String.MaximumSaveForLater), ToastLength.Short);
                                        }
                                    }

                                });
                            }
                        }
                    }
                    // Removes every blocking row, whatever each save returned.
                    await RemoveCnCData();
                }
                catch (TimeoutException ex)
                {
                    Common.TrackError(ex);
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.RequestTimedOut);
                }
                catch (WebException)
                {
                    if (await CheckNetworkConnection())
                    {
                        errorSubtitle = Common.GetStringResource(Activity, Resource.String.NetworkErrorMessage);
                    }
                }
                catch (ApplicationException ex)
                {
                    Common.TrackError(ex);
                    errorSubtitle = ex.Message;
                }
                catch (Exception ex)
                {
                    Common.TrackError(ex);
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.ApplicationError);
                }
                if (!(string.IsNullOrEmpty(errorSubtitle)))
                {
                    Common.ShowToastNew(Activity, errorSubtitle, ToastLength.Long);
                }
            }
        }
        /// <summary>
        /// For addtoSaveforlater to  Favourites Items post Visit and delete same from basket on button click
        /// </summary>
        public async Task AddBoxflagItemsToSfl()
        {
            // Goes through the out-of-box rows. A row already saved for later is just removed. Any
            // other row is saved first and removed only if the save returns 1. When the last row
            // is removed, a toast confirms it.
            var combineList = boxDontSellList.Concat(boxWebDontSellList);
            bool showSuccessMsg = false;
            foreach (var item in combineList)
            {
                var savedata = GarvaNo.App.Database.GetWishListItems(item.BoxId);
                // A case-insensitive match in the local wish list means the row is already saved.
                if (savedata != null && savedata.BoxId.Equals(item.BoxId, StringComparison.InvariantCultureIgnoreCase))
                {
                    await RemoveData(item.BoxId, item.DeliveryMethodId);
                    // Reassigning combineList does not change the loop, which keeps the enumerator
                    // it started with. Only the count check sees the shrinking list.
                    combineList = combineList.Where(u => u.BoxId != item.BoxId).ToList();
                    if (combineList.Count() == 0)
                        Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.OutofboxremovedfromBasket), ToastLength.Short);
                }
                else
                {
                    // Sets the saved row's method: Delivery by default, and Collection when sale
                    // is allowed but web sale is not, or when OutOfStock is 1. For example, sale
                    // allowed with web sale not allowed gives Collection.
                    item.DeliveryMethodId = (int)EnumDeliveryMethod.Delivery;
                    if (item.BoxSaleAllowed && !item.BoxWebSaleAllowed)
                    {
                        item.DeliveryMethodId = (int)EnumDeliveryMethod.Collection;
                    }
                    if (item.OutOfStock == 1)
                        item.DeliveryMethodId = (int)EnumDeliveryMethod.Collection;

                    int result = await FavouritesHelper.AddOrDeleteFavouritesAsync(Activity, item.BoxId, item);

                    if (Activity != null)
                    {
                        // The save-for-later refresh is awaited before RemoveData, because
                        // refreshSaveForLaterData looks the row up in the basket.
                        Activity.RunOnUiThread(async () =>
                        {
                            if (result == 1)
                            {
                                await refreshSaveForLaterData(item.BoxId, result);
                                await RemoveData(item.BoxId, item.DeliveryMethodId);
                                combineList = combineList.Where(u => u.BoxId != item.BoxId).ToList();
                                if (combineList.Count() == 0)
                                    Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.OutofboxremovedfromBasket), ToastLength.Short);
                            }
                            else if (result == 2)
                            {
                                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.NoInternetConnectionTryAgainLater), ToastLength.Short);
                            }
                            else if (result == 4)
                            {
                                Common.ShowToast(Activity, Common.GetStringResource(Activity, Resource.String.MaximumSaveForLater), ToastLength.Short);
                            }

                        });
                    }
                }
            }
            if (showSuccessMsg)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.OutofboxremovedfromBasket), ToastLength.Short);
            }
        }

        /// <summary>
        /// Removes one box. Signed out, the database row is set to quantity 0, the row leaves the
        /// list, the badge count drops and the modified date is stamped. Signed in, a server delete
        /// task runs and the list changes only if the task succeeds. Errors end in a long toast.
        /// </summary>
        public async Task RemoveData(string boxId, int deliveryMethod)
        {
            // This local shadows the field of the same name, so messages set here never reach
            // UpdateUI's error state.
            string errorSubtitle = "";

            try
            {
                if (isLocalBasket)
                {
                    BasketItem item;
                    // With click and collect on, the row is matched on box id and delivery method,
                    // because one box may sit under both methods.
                    if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                    {
                        item = weSellBasketData.BasketItems.FirstOrDefault(box => box.BoxId.Equals(boxId, StringComparison.InvariantCultureIgnoreCase) && box.DeliveryMethodId == deliveryMethod);
                        GarvaNo.App.Database.UpdateCnCBasketItem(item.BoxId, (int)Mode.WeSell, 0, deliveryMethod);
                    }
                    else
                    {
                        item = weSellBasketData.BasketItems.FirstOrDefault(box => box.BoxId.Equals(boxId, StringComparison.InvariantCultureIgnoreCase));
                        GarvaNo.App.Database.UpdateBasketItem(item.BoxId, (int)Mode.WeSell, 0);
                    }
                    weSellBasketData.BasketItems.Remove(item);
                    // The badge count drops by the removed row's quantity. For example, a row of 3
                    // lowers it by 3.
                    Common.DecrementBasketCount(Activity, item.Quantity);
                    if (IsAdded)
                    {
                        ((BasketActivity)Activity).UpdateWeSellBasket(weSellBasketData.BasketItems);
                    }
                    UpdateUI((weSellBasketData.BasketItems.Count == 0) ? false : true);
                    RefreshAdapterData();

                    // Stamps the modified date under the we-sell mode key after the local change.
                    Common.addCommonSharedPreference(Activity, "SAVE_MODIFIED_DATE" + ((int)Mode.WeSell).ToString());

                }
                else
                {
                    GetBasketParms m;
                    string taskName;

                    // Click and collect uses the delete task that takes the delivery method.
                    // Otherwise the plain task deletes by box id.
                    if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                    {
                        m = new GetBasketParms { BoxId = boxId, MemberId = userId, Mode = Mode.WeSell, DeliveryMethodId = deliveryMethod };
                        taskName = "DeleteClickAndCollectBasketItems";
                    }
                    else
                    {
                        m = new GetBasketParms { BoxId = boxId, MemberId = userId, Mode = Mode.WeSell };
                        taskName = "DeleteBasketItems";
                    }

                    bool status = await UserSession.PerformTask(taskName, m, Activity);

                    if (status)
                    {
                        // The badge count drops by the quantity of the first row with this box id,
                        // which may not be the row being deleted.
                        Common.DecrementBasketCount(Activity, weSellBasketData.BasketItems.First(arg => arg.BoxId == boxId).Quantity);

                        if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                        {
                            BasketItem basketItem = weSellBasketData.BasketItems.FirstOrDefault(box => box.BoxId.Equals(boxId, StringComparison.InvariantCultureIgnoreCase) && box.DeliveryMethodId == deliveryMethod);
                            // Drops the "-3" marker rows into a new list. The row found above is
                            // still in that list, so the Remove after it works.
                            weSellBasketData.BasketItems = weSellBasketData.BasketItems.Where(p => p.BoxId != "-3").ToList();
                            weSellBasketData.BasketItems.Remove(basketItem);
                        }
                        else
                        {
                            BasketItem item = weSellBasketData.BasketItems.FirstOrDefault(box => box.BoxId.Equals(boxId, StringComparison.InvariantCultureIgnoreCase));
                            weSellBasketData.BasketItems.Remove(item);
                        }
                        RefreshAdapterData();
                    }
                    else
                    {
                        Common.ShowToastNew(Activity, "Error while removing basket item, please try again", ToastLength.Short);
                    }
                }
                if (IsAdded)
                {
                    ((BasketActivity)Activity).UpdateWeSellBasket(weSellBasketData.BasketItems);
                }
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.RequestTimedOut);
            }
            catch (WebException)
            {
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.NetworkErrorMessage);
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.ApplicationError);
            }
            if (!(string.IsNullOrEmpty(errorSubtitle)))
            {
                Common.ShowToastNew(Activity, errorSubtitle, ToastLength.Long);
            }
        }

        /// <summary>
        /// Deletes every blocking row. Signed out, it zeroes each row in the database and removes
        /// it from the list. Signed in, it sends a single bulk request and removes the rows only on
        /// success. Errors end in a long toast built from the field errorSubtitle, which is reset
        /// here.
        /// </summary>
        public async Task RemoveCnCData()
        {
            errorSubtitle = "";
            try
            {
                // Local branch. RefreshAdapterData runs only after the loop, because it clears and
                // rebuilds the list being iterated.
                if (isLocalBasket)
                {
                    foreach (var item in boxNotAvailableCnc)
                    {
                        GarvaNo.App.Database.UpdateBasketItem(item.BoxId, (int)Mode.WeSell, 0);
                        weSellBasketData.BasketItems.Remove(item);
                        Common.DecrementBasketCount(Activity, item.Quantity);
                    }
                    RefreshAdapterData();
                    ((BasketActivity)Activity).UpdateWeSellBasket(weSellBasketData.BasketItems);
                }
                else
                {
                    // Sorts box ids by method. Delivery and Other go to the delivery list, and
                    // every other method goes to the collection list.
                    List<string> deliveryBoxIds = new List<string>();
                    List<string> collectionBoxIds = new List<string>();
                    foreach (var item in boxNotAvailableCnc)
                    {
                        if (item.DeliveryMethodId == (int)EnumDeliveryMethod.Delivery || item.DeliveryMethodId == (int)EnumDeliveryMethod.Other)
                        {
                            deliveryBoxIds.Add(item.BoxId);
                        }
                        else
                        {
                            collectionBoxIds.Add(item.BoxId);
                        }
                    }

                    // Only non-empty lists become keys. For example, one delivery box A gives
                    // {"wesellDeliveryItems":["A"]}.
                    Dictionary<string, List<string>> bulkItemData = new Dictionary<string, List<string>>();

                    if (deliveryBoxIds.Count > 0)
                    {
                        bulkItemData["wesellDeliveryItems"] = deliveryBoxIds;
                    }
                    if (collectionBoxIds.Count > 0)
                    {
                        bulkItemData["wesellCollectionItems"] = collectionBoxIds;
                    }
                    string jsonBasketData = JsonConvert.SerializeObject(bulkItemData);
                    var m = new GetBasketParms { MemberId = userId, BulkItemData = jsonBasketData };
                    bool status = await UserSession.PerformTask("DeleteBulkClickAndCollectBasketItems", m, Activity);

                    if (status)
                    {
                        foreach (var item in boxNotAvailableCnc)
                        {
                            // Removes every row sharing each box id, whatever its delivery method.
                            weSellBasketData.BasketItems.RemoveAll(ittem => ittem.BoxId == item.BoxId);
                        }
                        boxNotAvailableCnc.Clear();
                        RefreshAdapterData();
                        ((BasketActivity)Activity).UpdateWeSellBasket(weSellBasketData.BasketItems);
                    }
                    else
                    {
                        Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.ApplicationError), ToastLength.Long);
                    }
                }
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.RequestTimedOut);
            }
            catch (WebException)
            {
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.NetworkErrorMessage);
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.ApplicationError);
            }
            if (!(string.IsNullOrEmpty(errorSubtitle)))
            {
                Common.ShowToastNew(Activity, errorSubtitle, ToastLength.Long);
            }
        }

        /// <summary>
        /// Sends a box to the save-for-later tab through a new SaveForLaterFragment, then reloads
        /// the wish list and updates the tab count, background and basket type. The awaiting
        /// callers pass a result of 1, so they take the non-zero branch.
        /// </summary>
        public async Task refreshSaveForLaterData(string boxId, int getType)
        {
            // Zero sends only the box id. Any other value sends a full favourite built from the
            // basket row.
            if (getType == 0)
            {
                SaveForLaterFragment sff = new SaveForLaterFragment();
                sff.sendBoxId(boxId);
            }
            else
            {
                // The row must still be in the basket here. If it is not found, nothing is sent,
                // but the tab refresh below still runs.
                var item = weSellBasketData.BasketItems.FirstOrDefault(box => box.BoxId.Equals(boxId, StringComparison.InvariantCultureIgnoreCase));
                if (item != null)
                {
                    SaveForLaterFragment sff = new SaveForLaterFragment();
                    var fav = new FavouriteBoxes
                    {
                        BoxId = item.BoxId,
                        BoxTitle = item.BoxName,
                        CategoryName = item.CategoryName,
                        CategoryFriendlyName = item.CategoryFriendlyName,
                        SuperCatName = item.SuperCatName,
                        SuperCatFriendlyName = item.SuperCatFriendlyName,
                        CashPrice = item.CashPrice,
                        ExchangePrice = item.ExchangePrice,
                        SellPrice = item.SellPrice,
                        EcomQuantityOnHand = item.EcomQuantityOnHand,
                        BoxSaleAllowed = item.BoxSaleAllowed,
                        BoxBuyAllowed = item.BoxBuyAllowed,
                        BoxWebSaleAllowed = item.BoxWebSaleAllowed,
                        BoxWebBuyAllowed = item.BoxWebBuyAllowed,
                        ImageUrls = new ProductImageUrl
                        {
                            LargeImageURL = item.ImageUrls.LargeImageURL,
                            MediumImageURL = item.ImageUrls.MediumImageURL,
                            SmallImageURL = item.ImageUrls.SmallImageURL
                        },
                        DeliveryMethodId = item.DeliveryMethodId,
                        CollectionQuantity = item.CollectionQuantity,
                        IsImageTypeInternal = item.IsImageTypeInternal,
                        ImageNames = item.ImageNames
                        ,mediumImageNames = item.mediumImageNames
                    };
                    sff.sendItem(fav);
                }
            }
            // Runs in both branches, so the tab count follows GlobalSaveForLaterItems after the
            // reload.
            Common.RefreshWishList();
            objActvity.updateSFlTabHeaderText(IxtaLialication.Current.GlobalSaveForLaterItems.Count);
            objActvity.refreshSaveForLaterBackground(EnumBasketType.WeSell);
            objActvity.updateBasketType(2);
        }

        /// <summary>
        /// Switches one row to another delivery method. If the same box already sits under another
        /// method, that row's quantity and this one are merged, adding one. The list is redrawn
        /// after both branches. On error the finally block flips the radio buttons back.
        /// </summary>
        public async Task UpdateDeliveryData(int deliveryMethodId, BasketItem item, RadioButton rbDelivery, RadioButton rbCollection)
        {
            errorSubtitle = "";
            try
            {
                // Signed-out branch, chosen by user id rather than isLocalBasket. It updates the
                // local database and the in-memory rows.
                if (userId == 0)
                {
                    var alreadyExistItem = weSellBasketData.BasketItems.FirstOrDefault(arg
                                                           => arg.BoxId == item.BoxId
                                                           && !(arg.DeliveryMethodId == item.DeliveryMethodId));

                    // Zeroes the other row's database entry and removes this row from the list.
                    // The database update below then gives the box the new method and quantity.
                    if (alreadyExistItem != null)
                    {
                        GarvaNo.App.Database.UpdateCnCBasketItem(alreadyExistItem.BoxId, (int)Mode.WeSell, 0, item.DeliveryMethodId);
                        item.Quantity = item.Quantity + 1;
                        weSellBasketData.BasketItems.Remove(item);
                    }
                    if (GarvaNo.App.Database.UpdateBasketItemDelivery(item.BoxId, (int)Mode.WeSell, deliveryMethodId, item.Quantity))
                    {
                        foreach (var itemss in weSellBasketData.BasketItems.Where(r => r.BoxId == item.BoxId))
                        {
                            itemss.DeliveryMethodId = deliveryMethodId;
                            itemss.Quantity = item.Quantity;
                            break;
                        }
                    }
                }
                else
                {
                    // Signed-in branch. It sends a one-item bulk update of the same shape
                    // UpdatestockAllocationdataAsync uses.
                    List<Dictionary<string, object>> itemData = new List<Dictionary<string, object>>();

                    var alreadyExistItem = weSellBasketData.BasketItems.FirstOrDefault(arg
                                                           => arg.BoxId == item.BoxId
                                                           && !(arg.DeliveryMethodId == item.DeliveryMethodId));
                    // The quantity sent is one higher when the box already appears under another
                    // method. For example, 1 becomes 2.
                    if (alreadyExistItem != null)
                    {
                        item.Quantity = item.Quantity + 1;
                    }
                    Dictionary<string, object> itemT = new Dictionary<string, object>
                    {
                        ["mode"] = (int)Mode.WeSell,
                        ["quantity"] = item.Quantity,
                        ["boxId"] = item.BoxId,
                        ["deliveryMethodId"] = deliveryMethodId
                    };
                    itemData.Add(itemT);

                    string bulkItemData = JsonConvert.SerializeObject(itemData);
                    JObject jObject = JObject.Parse("{\"wesellItems\":" + bulkItemData + "}");
                    GetBasketParms basketMessage = new GetBasketParms { MemberId = userId, BasketData = jObject };
                    bool status = await UserSession.PerformTask("UpdateBasketItemDeliveryStatus", basketMessage, Activity);

                    if (status)
                    {
                        // Merges into a row already at the target method: its quantity goes up by
                        // one, its delivery charge is scaled by the new quantity, and this row is
                        // removed.
                        var combinedItem = weSellBasketData.BasketItems.Find(x => x.BoxId == item.BoxId && deliveryMethodId == x.DeliveryMethodId);

                        if (combinedItem != null)
                        {
                            combinedItem.Quantity = combinedItem.Quantity + 1;
                            combinedItem.ItemDeliveryCharge = combinedItem.ItemDeliveryCharge * combinedItem.Quantity;
                            weSellBasketData.BasketItems.Remove(item);
                        }
                        else
                        {
                            // With no row at the target method, the first row for the box is
                            // retagged.
                            weSellBasketData.BasketItems.Find(x => x.BoxId == item.BoxId)
                                    .DeliveryMethodId = deliveryMethodId;
                        }
                    }
                }

                // Skipped when an exception is thrown, so the list keeps its old state.
                RefreshAdapterData();
              
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.RequestTimedOut);
            }
            catch (WebException)
            {
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.RequestTimedOutMessage);
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.ApplicationError);
            }
            finally
            {
                // Any error puts the radio buttons back to the other choice: delivery method 1 checks
                // Collection, and any other value checks Delivery.
                if (!(string.IsNullOrEmpty(errorSubtitle)))
                {
                    Common.ShowToastNew(Activity, errorSubtitle, ToastLength.Long);
                    if (deliveryMethodId == (int)EnumDeliveryMethod.Delivery)
                        rbCollection.Checked = true;
                    else rbDelivery.Checked = true;
                }
            }
        }

        /// <summary>
        /// Changes a row's quantity. The local path checks the limits, writes the database and
        /// updates the view holder for increment and decrement actions. The server path sends the
        /// new quantity and then reloads the whole basket. Each rejection writes prevQuantity back
        /// into the field.
        /// </summary>
        public async Task UpdateData(string boxId, int quantity, EditText editTextView, int prevQuantity, WeSellBasketViewHolder vh, int action = (int)RalriLin.Messages.ModificationType.Add)
        {
            string errorSubtitle = "";
            bool isBasketUpdated = false, isNetworkErrorOccured = false;
            try
            {
                // An unchanged quantity returns before any check or request.
                if (quantity == prevQuantity)
                {
                    return;
                }
                if (isLocalBasket)
                {
                    BasketItem item = weSellBasketData.BasketItems.FirstOrDefault(box => box.BoxId.Equals(boxId, StringComparison.InvariantCultureIgnoreCase));
                    // Above the basket maximum, the user is told either that stock is too low or
                    // what the maximum is. For example, with a maximum of 5, entering 7 with
                    // online stock 10 shows the maximum text with X replaced by 5.
                    if (quantity > IxtaLialication.Current.AppSettings.WeSellBasketMaxQuantity)
                    {
                        if (quantity > item.EcomQuantityOnHand)
                        {
                            string msg = Common.GetStringResource(Activity, Resource.String.QuantityExceededMessage);
                            Common.ShowToastNew(Activity, msg, ToastLength.Short);
                            editTextView.Text = prevQuantity.ToString();
                            return;
                        }
                        else
                        {
                            string msg = Common.GetStringResource(Activity, Resource.String.MaximumQuantityMessage);
                            msg = msg.Replace("X", IxtaLialication.Current.AppSettings.WeSellBasketMaxQuantity.ToString());
                            Common.ShowToastNew(Activity, msg, ToastLength.Short);
                            editTextView.Text = prevQuantity.ToString();
                            return;
                        }
                    }
                    // Delivery rows are limited by online stock and collection rows by collection
                    // stock.
                    if ((quantity > item.EcomQuantityOnHand && item.DeliveryMethodId == (int)EnumDeliveryMethod.Delivery) || (quantity > item.CollectionQuantity && item.DeliveryMethodId == (int)EnumDeliveryMethod.Collection))
                    {
                        string msg = Common.GetStringResource(Activity, Resource.String.QuantityExceededMessage);
                        Common.ShowToastNew(Activity, msg, ToastLength.Short);
                        editTextView.Text = prevQuantity.ToString();
                        return;
                    }
                    // The basket-wide cap is checked last, in ValidateQuantity.
                    if (ValidateQuantity(quantity, boxId))
                    {
                        GarvaNo.App.Database.UpdateBasketItem(item.BoxId, (int)Mode.WeSell, quantity);
                        Common.addCommonSharedPreference(Activity, "SAVE_MODIFIED_DATE" + ((int)Mode.WeSell).ToString());
                       
                            item.Quantity = quantity;
                        Common.ManageQuantityChangeForBasketCount(Activity, prevQuantity, quantity);
                        if (IsAdded)
                        {
                            ((BasketActivity)Activity).UpdateWeSellBasket(weSellBasketData.BasketItems);
                        }
                        RefreshAdapterData();
                        #region for action addition
                        // For button presses, the holder shows prevQuantity plus or minus one. For
                        // example, decrementing from 2 shows 1 and brings back the delete icon.
                        if (action != (int)RalriLin.Messages.ModificationType.Add)
                        {
                            var value = action == (int)RalriLin.Messages.ModificationType.Increment ? prevQuantity + 1 : prevQuantity - 1;
                            if (action == (int)RalriLin.Messages.ModificationType.Increment)
                            {
                                vh.BoxImgDelete.Visibility = ViewStates.Gone;
                                vh.tvDeleteQuantity.Visibility = ViewStates.Visible;
                                vh.BoxQuantity.Text = value + "";
                            }
                            else
                            {
                                if (value == 1)
                                {
                                    vh.BoxImgDelete.Visibility = ViewStates.Visible;
                                    vh.tvDeleteQuantity.Visibility = ViewStates.Gone;
                                }
                                vh.BoxQuantity.Text = value + "";
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        editTextView.Text = prevQuantity.ToString();
                    }
                }
                else
                {
                    // Signed-in path. The row's delivery method comes from the view holder.
                    if (ValidateQuantity(quantity, boxId))
                    {
                        GetBasketParms basketMessage = new GetBasketParms { BoxId = boxId, MemberId = userId, Mode = Mode.WeSell, Quantity = quantity, DeliveryMethodId = vh.deliveryMethod };
                        bool status = await UserSession.PerformTask("UpdateBasketItemQuantitiy", basketMessage, Activity);
                        isBasketUpdated = status;
                        if (status)
                        {
                            GetBasketParms getBasketMessage = new GetBasketParms { MemberId = userId, Mode = Mode.WeSell };
                            // Fetches the whole basket again after the update, so the totals and
                            // rows match the server.
                            var basketdata = await UserSession.PerformTask("GetBasketItems", getBasketMessage, Activity);
                            var populatedBasket = PopulateModel(basketdata);

                            if (populatedBasket != null && populatedBasket.BasketItems.Count > 0)
                            {
                                weSellBasketData.BasketItems.Clear();
                                weSellBasketData = populatedBasket;
                                RefreshAdapterData();
                                if (IsAdded)
                                {
                                    ((BasketActivity)Activity).UpdateWeSellBasket(weSellBasketData.BasketItems);
                                }
                                Common.ManageQuantityChangeForBasketCount(Activity, prevQuantity, quantity);
                                prevQuantity = quantity;
                                editTextView.Text = quantity.ToString();
                            }
                            else
                            {
                                editTextView.Text = prevQuantity.ToString();
                                Common.ShowToastNew(Activity, "Error while updating item quantity, please try again", ToastLength.Long);
                            }

                        }
                        else
                        {
                            editTextView.Text = prevQuantity.ToString();
                            Common.ShowToastNew(Activity, "Error while updating item quantity, please try again", ToastLength.Long);
                        }
                    }
                    else
                        editTextView.Text = prevQuantity.ToString();
                }
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.RequestTimedOut);
            }
            catch (WebException)
            {
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.NetworkErrorMessage);
                }
                else
                {
                    isNetworkErrorOccured = true;
                }
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.ApplicationError);
            }
            // Restores the previous quantity on any error. When offline, the snackbar from
            // CheckNetworkConnection replaces the toast.
            if (!(string.IsNullOrEmpty(errorSubtitle)) || isNetworkErrorOccured)
            {
                editTextView.Text = prevQuantity.ToString();
                if (!isNetworkErrorOccured)
                {
                    Common.ShowToastNew(Activity, errorSubtitle, ToastLength.Long);
                }
                // If the server took the update but a later step failed, the activity is restarted
                // to reload a consistent basket.
                if (!isLocalBasket && !string.IsNullOrEmpty(boxId) && isBasketUpdated)
                {
                    Activity.Finish();
                    Activity.StartActivity(Activity.Intent);
                }
            }
        }
        /// <summary>
        /// Rejects quantities of zero or below. It then adds the quantities of every row for other
        /// boxes to the new quantity and compares the sum with the basket cap. For example, with a
        /// cap of 10, other rows of 4 and 3 and a new quantity of 4, the sum is 11 and the change
        /// is rejected.
        /// </summary>
        private bool ValidateQuantity(int quantity, string boxId)
        {
            int totalBasketItemsCount = 0;
            if (quantity <= 0)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.enterCorrectQuantity), ToastLength.Long);
                return false;
            }
            // Every row with the same box id is left out, so the new quantity replaces them.
            foreach (var item in weSellBasketData.BasketItems)
            {
                if (item.BoxId != boxId)
                {
                    totalBasketItemsCount += item.Quantity;
                }
            }
            totalBasketItemsCount += quantity;

            // A sum equal to the cap is allowed.
            if (totalBasketItemsCount > IxtaLialication.Current.AppSettings.WeSellBasketCapping)
            {
                Common.ShowToastNew(Activity, Common.GetStringResource(Activity, Resource.String.BasketItemCapReached), ToastLength.Short);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Maps the server basket onto the local model. A null input gives an empty basket. When
        /// box flags are off, all four sale and buy flags become false.
        /// </summary>
        private BasketData PopulateModel(RalriLin.Messages.Checkout.Basket.BasketData serverBasketData)
        {
            var localBasketData = new BasketData { BasketItems = new List<BasketItem>() };
            // Reads WeSellItems without a null check, so a non-null server basket must carry it.
            if (serverBasketData != null)
            {
                var temp = serverBasketData.WeSellItems.BasketItems;

                localBasketData.DeliveryCharge = serverBasketData.WeSellItems.DeliveryCharge;
                localBasketData.SellCost = serverBasketData.WeSellItems.SellCost;
                localBasketData.TotalSellCost = serverBasketData.WeSellItems.TotalSellCost;

                foreach (var item in temp)
                {
                    var basketItem = new BasketItem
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
                        ImageUrls = new ProductImageUrl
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
                        ImageNames = item.ImageNames
                    };
                    localBasketData.BasketItems.Add(basketItem);
                }
            }
            return localBasketData;
        }

        /// <summary>
        /// Returns true when connected. Otherwise it shows an indefinite no-internet snackbar
        /// anchored to the start-shopping button and returns false, which callers treat as "already
        /// reported".
        /// </summary>
        public async Task<bool> CheckNetworkConnection()
        {
            if (await Common.IsConnectedToInternet())
            {
                return true;
            }
            else
            {
                // The snackbar's dismiss action hides it through Common.HideSnackBar.
                Snackbar.Make(btnStartShopping, Common.GetStringResource(Activity, Resource.String.NoInternetConnectionTryAgainLater), Snackbar.LengthIndefinite)
                      .SetAction(Common.GetStringResource(Activity, Resource.String.DismissErrorText), (action) => { Common.HideSnackBar(); })
                      .Show();
                return false;
            }
        }

        public void sendBoxId(string bId)
        {
        }

        public void sendItem(FavouriteBoxes item)
        {
        }

        /// <summary>
        /// Adds a new row or updates an existing one, then recomputes the sell cost, delivery
        /// charge and total. It does not redraw the adapter.
        /// </summary>
        public void sendBasketItem(BasketItem item, bool isUpdateRequired)
        {
            if (weSellBasketData == null || weSellBasketData.BasketItems == null)
            {
                weSellBasketData = new BasketData { BasketItems = new List<BasketItem>() };
            }

            // New rows go at the end of the list.
            if (!isUpdateRequired)
            {
                weSellBasketData.BasketItems.Insert(weSellBasketData.BasketItems.Count, item);
            }
            else
            {
                // Matches the first row by case-insensitive box id and copies in the new quantity
                // and delivery charge.
                var existingItem = weSellBasketData.BasketItems.FirstOrDefault(box => box.BoxId.Equals(item.BoxId, StringComparison.InvariantCultureIgnoreCase));
                existingItem.Quantity = item.Quantity;
                existingItem.ItemDeliveryCharge = item.ItemDeliveryCharge;
            }

            if (weSellBasketData.BasketItems.Count > 0)
            {
                // Same sum as in RefreshAdapterData. For example, 2 at 5 plus 1 at 3 gives 13.
                weSellBasketData.SellCost = weSellBasketData.BasketItems.Sum(objItem => (objItem.Quantity * objItem.SellPrice));
                if (IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred == 0)
                {
                    if (IxtaLialication.Current.AppSettings.OrderDeliveryChargeIncurred > 0)
                    {
                        if (weSellBasketData.SellCost < IxtaLialication.Current.AppSettings.OrderDeliveryExemption || IxtaLialication.Current.AppSettings.OrderDeliveryExemption == 0)
                        {
                            weSellBasketData.DeliveryCharge = IxtaLialication.Current.AppSettings.OrderDeliveryChargeIncurred;
                        }
                        else
                        {
                            // Above the exemption, the existing DeliveryCharge is kept rather than
                            // set to 0 as RefreshAdapterData does.
                            weSellBasketData.DeliveryCharge = weSellBasketData.DeliveryCharge;
                        }
                    }
                }
                else
                {
                    // The per-item charge here counts every row below the exemption, whatever its
                    // delivery method. For example, a charge of 1.5 on rows (2 at 5) and (1 at 12)
                    // with an exemption of 10 gives 3.
                    weSellBasketData.DeliveryCharge = weSellBasketData.BasketItems.Where(objItem => (objItem.SellPrice < IxtaLialication.Current.AppSettings.ItemDeliveryExemption)).ToList()
                                                        .Sum(objItem => (objItem.Quantity * IxtaLialication.Current.AppSettings.ItemDeliveryChargeIncurred));
                }
                weSellBasketData.TotalSellCost = weSellBasketData.SellCost + weSellBasketData.DeliveryCharge;
            }
        }
    }
}
